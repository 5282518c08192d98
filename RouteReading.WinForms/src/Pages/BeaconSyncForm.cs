/*
 * A layout-only user control with two labels, two text boxes, two watermark text boxes and a
 * button. Their text and placement come from resources, and it wires no events, so any behaviour
 * must come from whoever hosts it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Utilities;

namespace CalvaVo.FieldSoftware.RouteReading.View.Pages
{
    public class BeaconSyncForm : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button1;
        private WaterMarkTextBox waterMarkTextBox1;
        private WaterMarkTextBox waterMarkTextBox2;

        public BeaconSyncForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Controls added first sit on top of the z-order where controls overlap.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeaconSyncForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.waterMarkTextBox1 = new WaterMarkTextBox();
            this.waterMarkTextBox2 = new WaterMarkTextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            // 
            // waterMarkTextBox1
            // 
            resources.ApplyResources(this.waterMarkTextBox1, "waterMarkTextBox1");
            this.waterMarkTextBox1.Name = "waterMarkTextBox1";
            // 
            // waterMarkTextBox2
            // 
            resources.ApplyResources(this.waterMarkTextBox2, "waterMarkTextBox2");
            this.waterMarkTextBox2.Name = "waterMarkTextBox2";
            // 
            // BeaconSyncForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.waterMarkTextBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.waterMarkTextBox1);
            this.Name = "BeaconSyncForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
