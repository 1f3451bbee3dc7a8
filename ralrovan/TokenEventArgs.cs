using System.Drawing;

namespace ralrovan
{
    public class TokenEventArgs : System.EventArgs
    {
        public Bitmap image;
        public int milliseconds;
        public object parent;

        public TokenEventArgs(Bitmap image, int milliseconds, object parent)
        {
            this.image = image;
            this.milliseconds = milliseconds;
            this.parent = parent;
        }
    }
}
