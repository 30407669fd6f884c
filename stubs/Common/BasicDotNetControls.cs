// Stand-in for the maker's torneTec.Common.BasicDotNetControls (not served by any registry): only what CoreAdapter
// calls. GripperControl: a size grip in a corner of a form; dragging it resizes the form.
namespace torneTec.Common.BasicDotNetControls
{
    using System.Drawing;
    using System.Windows.Forms;

    public class GripperControl : Control
    {
        private readonly bool m_LeftCorner;
        private Point m_StartMouse;
        private Rectangle m_StartBounds;

        public GripperControl(bool leftCorner, Form form)
        {
            this.m_LeftCorner = leftCorner;
            this.Size = new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);
            this.Cursor = leftCorner ? Cursors.SizeNESW : Cursors.SizeNWSE;
            this.Anchor = AnchorStyles.Bottom | (leftCorner ? AnchorStyles.Left : AnchorStyles.Right);
            this.Location = new Point(leftCorner ? 0 : form.ClientSize.Width - this.Width, form.ClientSize.Height - this.Height);
            form.Controls.Add(this);
            this.BringToFront();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawSizeGrip(e.Graphics, this.BackColor, this.ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.m_StartMouse = Control.MousePosition;
            this.m_StartBounds = this.FindForm().Bounds;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int dx = Control.MousePosition.X - this.m_StartMouse.X;
                int dy = Control.MousePosition.Y - this.m_StartMouse.Y;
                Rectangle b = this.m_StartBounds;
                this.FindForm().Bounds = this.m_LeftCorner
                    ? new Rectangle(b.X + dx, b.Y, b.Width - dx, b.Height + dy)
                    : new Rectangle(b.X, b.Y, b.Width + dx, b.Height + dy);
            }

            base.OnMouseMove(e);
        }
    }
}
