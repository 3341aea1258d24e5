/*
 * Holds three public float coordinates; the parameterless constructor and Zero each build a new
 * (0, 0, 0) instance.
 */
namespace AlsaVik
{
    public class xVector3 : xObject
    {
        public const float EPSILON = 0.00001f;

        public float x, y, z;
        public xVector3 Zero
        {
            get { return (new xVector3()); }
        }

        public xVector3()
            : this(0, 0, 0)
        {
        }

        public xVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

    }
}
