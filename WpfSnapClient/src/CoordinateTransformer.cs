using System.Windows;
using System.Windows.Media;

namespace WpfSnapClient {
    /// <summary>
    /// WPF Point and Rect are in Device Independent Pixels, so we need to convert to and from Device pixels
    /// to accurately position in multi-dpi situations
    /// </summary>
    public class CoordinateTransformer : ICoordinateTransformer {
        private Visual _source;

        public CoordinateTransformer(Visual source) {
            _source = source;
        }

        public Point TransformPoint(Point value) {
            return PresentationSource.FromVisual(_source).CompositionTarget.TransformFromDevice.Transform(value);
        }

        public Rect TransformRect(Rect value) {
            var topLeft = TransformPoint(new Point(value.Left, value.Top));
            var size = TransformPoint(new Point(value.Width, value.Height));
            return new Rect {
                X = topLeft.X,
                Y = topLeft.Y,
                Width = size.X,
                Height = size.Y
            };
        }
    }
}
