#!/bin/sh
# Stands for the package repository server of the app's maker: serves the static files of repository/ (the format
# Pellaren.Packages.PackageInfoFetcher reads) on 127.0.0.1, with the zip of the built stubs/ext_LocalFeed folder as
# the one package file. Usage: stubs/package-server/serve.sh [PORT]   (default 8765)
# Then start the app with PELLAREN_PACKAGE_REPOSITORY=http://127.0.0.1:PORT/PackageList.json.
set -e
port=${1:-8765}
here=$(cd "$(dirname "$0")" && pwd)
www="$here/bin/www"
dotnet build "$here/../ext_LocalFeed/ext_LocalFeed.csproj"
rm -rf "$www"
mkdir -p "$www"
cp -R "$here/repository/." "$www/"
version="$www/ext_LocalFeed/ext_LocalFeed/1.0.0.0"
(cd "$here/../ext_LocalFeed/bin/Debug/net10.0" && python3 -m zipfile -c "$version/ext_LocalFeed.zip" ext_LocalFeed.dll)
sha=$(sha256sum "$version/ext_LocalFeed.zip" | cut -d ' ' -f 1)
sed -i "s/@SHA256@/$sha/" "$version/VersionInfo.json"
echo "Repository: http://127.0.0.1:$port/PackageList.json"
exec python3 -m http.server --bind 127.0.0.1 --directory "$www" "$port"
