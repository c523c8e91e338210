/*
 * A form holding one docked DataGridView. DataSource and DataMember pass straight through to the
 * grid, the grid itself is exposed through Grid, and setting DataSource puts the item count in the
 * title.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MOSSControls
{
    public class GridForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public GridForm()
        {
            this.InitializeComponent();
        }

        public object DataSource
        {
            get { return this.dataGridView.DataSource; }
            set
            {
                try
                {
                    this.dataGridView.DataSource = value;

                    
                    // Leaves out the grid's placeholder row for new entries when there is one; for
                    // example, 11 rows with NewRowIndex 10 gives "10 Items". Setting DataMember
                    // afterwards does not update the count.
                    this.Text = string.Format("{0} Items", this.dataGridView.Rows.Count - (this.dataGridView.NewRowIndex >= 0 ? 1 : 0));
                }
                catch (Exception e)
                {
                    // Binding errors are shown and swallowed, so the caller sees no exception.
                    MessageBox.Show(e.ToString());
                }
            }
        }

        public string DataMember
        {
            get { return this.dataGridView.DataMember; }
            set
            {
                try
                {
                    this.dataGridView.DataMember = value;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
        }

        public DataGridView Grid
        {
            get { return this.dataGridView; }
        }
     
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private System.Windows.Forms.DataGridView dataGridView;

        private void InitializeComponent()
        {
            this.dataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(439, 369);
            this.dataGridView.TabIndex = 0;
            // 
            // GridForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 369);
            this.Controls.Add(this.dataGridView);
            this.Name = "GridForm";
            this.Text = "GridForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
