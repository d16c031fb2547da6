/*
 * An immutable event argument that carries a heading change in degrees, set once through the
 * constructor.
 */
namespace ThreeDeeCam.Common
{
    public class AngleChangedEventHandlerArgs
    {
        private double angleDelta;

        public double AngleDelta
        {
            get { return angleDelta; }
        }

        public AngleChangedEventHandlerArgs(double angleDelta)
        {
            this.angleDelta = angleDelta;
        }
    }
}
