using System.Windows;

namespace WpfSnapClient {
    public interface ICoordinateTransformer {
        Point TransformPoint(Point value);

        Rect TransformRect(Rect value);
    }
}
