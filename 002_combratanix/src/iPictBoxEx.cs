using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace com.bratanix
{
    /// <summary>
    /// PictureBox whose OnPaintBackground is overridden with an empty body, so no background is
    /// painted before the image. It owns a components container, which it disposes when disposed.
    /// </summary>
    public class iPictBoxEx : PictureBox
    {
        private IContainer components=null;

        public iPictBoxEx()
        {
            InitializeComponent();
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void Dispose(Boolean disposing)
        {
          if (disposing && (components != null)) {
            components.Dispose ();
          }
          
          base.Dispose (disposing);          
        }

        private void InitializeComponent()
        {
            this.components = new Container ();
        }
    }
}
