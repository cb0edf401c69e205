/*
 * Draws a Geometry as an image, filled with the control's Foreground brush. A private
 * GeometryDrawing holds the geometry and brush, and OnPropertyChanged keeps it in step with both
 * properties. Draw moves and scales that drawing into the destination rectangle and clips to it,
 * while IImage.Size reports the fixed CUTOUT_PIN_SIZE.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace App.Views {
	/// <summary>
	/// Templated control that also acts as an IImage, so the same instance can be drawn wherever an
	/// image source is expected; ProvideValue returns itself.
	/// </summary>
	internal sealed class GeometryIcon : TemplatedControl, IImage {
		static readonly Size CUTOUT_PIN_SIZE = new(340, 344);
		static readonly Rect RealCutoutPinRect = new(348, 37, 102, 102);

		public static readonly StyledProperty<Geometry?> GeometryProperty =
			AvaloniaProperty.Register<GeometryIcon, Geometry?>(nameof(Geometry));

		public Geometry? Geometry {
			get => GetValue(GeometryProperty);
			set => SetValue(GeometryProperty, value);
		}

		public static readonly StyledProperty<double> StrokeWidthProperty =
			AvaloniaProperty.Register<GeometryIcon, double>(nameof(StrokeWidth), 4);

		public double StrokeWidth {
			get => GetValue(StrokeWidthProperty);
			set => SetValue(StrokeWidthProperty, value);
		}

		public GeometryIcon() : this(null) { }
		readonly GeometryDrawing _fill = new();
		/// <summary>
		/// A non-Geometry argument leaves Geometry null, so Draw renders nothing; _fill is
		/// initialised before this body runs, so the change handler can update it.
		/// </summary>
		public GeometryIcon(object? o) {
			Geometry = o as Geometry;
			// The handler reacts only to Foreground changes, so the starting brush is copied here.
			_fill.Brush = Foreground;
		}
		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
			base.OnPropertyChanged(change);
			if (change.Property == GeometryProperty) {
				_fill.Geometry = Geometry;
			}
			else if (change.Property == ForegroundProperty) {
				_fill.Brush = Foreground;
			}
		}

		public Size IntrinsicSize => CUTOUT_PIN_SIZE;
		Size IImage.Size => IntrinsicSize;
		public void Draw(DrawingContext context, Rect geometryRect, Rect destinationRect) {
			if (Geometry is null) return;
			Rect realCutoutPinRect = RealCutoutPinRect;
			// The translation is applied before the scale, so offsets are scaled too: geometryRect
			// (0,0,340,344) and destinationRect (0,0,34,34.4) give scale 0.1 and a shift of
			// (-34.8,-3.7).
			var matRoundRect = Matrix.CreateTranslation(-geometryRect.X + destinationRect.X - realCutoutPinRect.X, destinationRect.Y - geometryRect.Y - realCutoutPinRect.Y)
				* Matrix.CreateScale(destinationRect.Width / geometryRect.Width, destinationRect.Height / geometryRect.Height);
			using var pushedClip = context.PushClip(destinationRect);
			using var pushedTransform = context.PushTransform(matRoundRect);
			_fill.Draw(context);
		}

		public GeometryIcon ProvideValue() => this;
	}
}
