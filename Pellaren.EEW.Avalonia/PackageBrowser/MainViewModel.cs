/*
 * Keeps the report group list and the report list up to date from generated reports, and serves
 * the navigation pages. Reports from the application's report host go to the grouper and the FE
 * region loader. The grouper's GroupAdded and ReportUpdated events are posted to the UI thread.
 * There, the affected group's Host is moved to the front of _hosts, which is also the report
 * page's ReportGroups, and the report page's list gains or loses the report. The constructor
 * starts deserialization and keeps IsLoading true until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Pellaren.EEW;
using Pellaren.EEW.App;
using Pellaren.EEW.FERegion;
using Pellaren.EEW.MapElement;
using Pellaren.EEW.Report;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ReportCore;
namespace PackageBrowser
{
    internal sealed partial class MainViewModel : NavigationViewModel, IDisposable
    {
        /// <summary>
        /// The same instance goes to the base constructor and is the view ViewFactory returns for
        /// "Reports".
        /// </summary>
        private readonly ReportPageViewModel reportPage;
        [ObservableProperty]
        private bool _isLoading;
        [ObservableProperty]
        private bool _hasError;
        /// <summary>
        /// Shared with reportPage.ReportGroups, so inserts and removals here change the bound list
        /// directly.
        /// </summary>
        private readonly ObservableCollection<Host> _hosts;
        private readonly ViewFactory _viewFactory;
        /// <summary>
        /// Entries are only ever added, so a group that comes back reuses its earlier Host.
        /// </summary>
        private readonly Dictionary<ReportGroup, Host> hostMap = [];
        private readonly ReportGrouper grouper = new();
        private readonly FERegionLoader feLoader = new();
        public MapElementContext MapElement { get; } = new();
        public MainViewModel() : this(new ReportPageViewModel()) { }
        private MainViewModel(ReportPageViewModel reports) : base(reports)
        {
            reportPage = reports;
            _hosts = [];
            reportPage.ReportGroups = _hosts;
            _viewFactory = new ViewFactory();
            // The FeatureIndexer is constructed with MapElement, but no reference to it is kept.
            _ = new FeatureIndexer(MapElement);
            grouper.GroupAdded += OnGroupAdded;
            grouper.ReportUpdated += OnReportUpdated;
            // Only subscribes when a report host exists; otherwise no reports reach the grouper or
            // loader by this path.
            if (App.Serialization.MainApplication.Instance.ReportHost is { } host)
                host.ReportGenerated += OnReportGenerated;
            IsLoading = true;
            // ContinueWith runs whether Load completes, faults or is cancelled, so IsLoading is
            // cleared even after a failure. The reset is posted because the continuation runs on
            // the thread pool.
            Load().ContinueWith(_ => Dispatcher.UIThread.Post(() => IsLoading = false), TaskScheduler.Default);
        }
        public void Dispose()
        {
            MapElement.Dispose();
            feLoader.Dispose();
        }
        [RelayCommand]
        public void Select(string id)
        {
            NavigateTo(_viewFactory.GetView(id, this));
        }
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
            case nameof(IsRootPage):
            case nameof(IsLoading):
                // Recomputed only when IsRootPage or IsLoading change; true only on the root page
                // while nothing is loading.
                HasError = IsRootPage && !IsLoading;
                break;
            }
        }
        private void OnReportGenerated(object _, ReportModel report)
        {
            // The grouper sees the report before the FE region loader does.
            grouper.OnReport(report);
            feLoader.OnReport(report);
        }
        private void AddGroup(ReportGroup group)
        {
            lock (_hosts)
            {
                PromoteGroup(group);
            }
        }
        /// <summary>
        /// Moves the group's host to index 0 so the most recently updated group is first. A group
        /// seen before reuses its cached Host instead of getting a new one. Callers hold the
        /// _hosts lock.
        /// </summary>
        private Host PromoteGroup(ReportGroup group)
        {
            if (hostMap.TryGetValue(group, out Host host))
            {
                // Removing before Insert(0) moves an existing host instead of duplicating it. For
                // example, [A, B, C] with C updated becomes [C, A, B].
                _hosts.Remove(host);
            }
            else
            {
                hostMap.Add(group, host = new Host());
            }
            // Runs on every promotion, so a reused host is reloaded with the group's current
            // reports.
            host.LoadReports(group);
            _hosts.Insert(0, host);
            return host;
        }
        private void RemoveGroup(ReportGroup group)
        {
            lock (_hosts)
            {
                // The hostMap entry is kept, so a later AddGroup for this group puts the same Host
                // back.
                if (hostMap.TryGetValue(group, out Host host))
                {
                    _hosts.Remove(host);
                }
            }
        }
        private void UpdateReport(ReportModel report, ReportChangeKind kind)
        {
            ReportGroup group = grouper.GetGroup(report);
            // A report with no group changes no host's position.
            if (group != null)
            {
                lock (_hosts)
                {
                    PromoteGroup(group);
                }
            }
            // The report list is updated even when no group is found for the report.
            if (kind == ReportChangeKind.Added)
            {
                reportPage.ReportList.AddReport(report);
            }
            else if (kind == ReportChangeKind.Removed)
            {
                reportPage.ReportList.RemoveReport(report);
            }
        }
        /// <summary>
        /// Changes are posted to the UI thread so the bound collections are only modified there.
        /// </summary>
        private void OnGroupAdded(object sender, ReportGroup group)
        {
            Dispatcher.UIThread.Post(delegate
            {
                AddGroup(group);
            });
        }
        private void OnGroupRemoved(object sender, ReportGroup group)
        {
            Dispatcher.UIThread.Post(delegate
            {
                RemoveGroup(group);
            });
        }
        private void OnReportUpdated(ReportModel report, ReportChangeKind kind)
        {
            Dispatcher.UIThread.Post(delegate
            {
                UpdateReport(report, kind);
            });
        }
        private Task Load()
        {
            // Uses CancellationToken.None, so loading cannot be cancelled once started.
            return feLoader.DeserializeAll(CancellationToken.None);
        }
        private sealed class ViewFactory
        {
            /// <summary>
            /// Shared by all instances. "Reports" returns the owner's existing page, while the
            /// other ids construct a new view model.
            /// </summary>
            private static readonly Dictionary<string, Func<MainViewModel, IItemListView>> Creators = new Dictionary<string, Func<MainViewModel, IItemListView>>
            {
                { "Reports", owner => owner.reportPage },
                { "Earthquakes", owner => new SourceWorkerListViewModel() },
                { "History", owner => new SettingsViewModel() },
                { "Map", owner => new RepositoryViewModel() },
            };
            private readonly Dictionary<string, IItemListView> _views = new Dictionary<string, IItemListView>();
            public IItemListView GetView(string id, MainViewModel owner)
            {
                if (!_views.TryGetValue(id, out IItemListView view))
                {
                    // Each id's view is built once and cached, so returning to a page keeps its
                    // state; an id missing from Creators throws KeyNotFoundException.
                    _views.Add(id, view = Creators[id](owner));
                }
                return view;
            }
        }
    }
}
