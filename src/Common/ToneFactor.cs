/*
 * Holds per-channel weights for mixing a color into one tone; BlackAndWhite builds a new instance
 * on each read, and its weights sum to 1.
 */
namespace ThreeDeeCam.Common
{
    public class ToneFactor
    {
        static public ToneFactor BlackAndWhite
        {
            get
            {
                var factor = new ToneFactor();
                factor.RedFactor = 0.299f;
                factor.GreenFactor = 0.587f;
                factor.BlueFactor = 0.114f;
                return factor;
            }
        }
        public float RedFactor;
        public float GreenFactor;
        public float BlueFactor;
    }
}
