namespace GarbeMex.Online
{
    public partial class FavoriteControl
    {
        private System.ComponentModel.IContainer components;

        private WUL.Ctrls.GPhotoView favView;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.favView = new WUL.Ctrls.GPhotoView();
            this.SuspendLayout();
            // 
            // favView
            // 
            this.favView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.favView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.favView.Location = new System.Drawing.Point(0, 0);
            this.favView.Name = "favView";
            this.favView.OutlineColor = System.Drawing.Color.Transparent;
            this.favView.Size = new System.Drawing.Size(700, 400);
            this.favView.TabStop = true;
            // 
            // FavoriteControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.favView);
            this.Name = "FavoriteControl";
            this.Size = new System.Drawing.Size(700, 400);
            this.ResumeLayout(false);
        }
    }
}
