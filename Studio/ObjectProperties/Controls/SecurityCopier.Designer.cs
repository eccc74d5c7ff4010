namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.Controls
{
    partial class SecurityCopier
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbSharePointSiteSourceUrl = new System.Windows.Forms.TextBox();
            this.buCopy = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.llBrowseSource = new System.Windows.Forms.LinkLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.llBrowseDestination = new System.Windows.Forms.LinkLabel();
            this.tbSharePointSiteDestinationUrl = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbSourceSPGroup = new System.Windows.Forms.ComboBox();
            this.buRemoveMapping = new System.Windows.Forms.Button();
            this.lbSPGroupsMappings = new System.Windows.Forms.ListBox();
            this.buAddMapping = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbDestinationSPGroup = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbSharePointSiteSourceUrl
            // 
            this.tbSharePointSiteSourceUrl.Location = new System.Drawing.Point(7, 20);
            this.tbSharePointSiteSourceUrl.Name = "tbSharePointSiteSourceUrl";
            this.tbSharePointSiteSourceUrl.Size = new System.Drawing.Size(469, 20);
            this.tbSharePointSiteSourceUrl.TabIndex = 0;
            this.tbSharePointSiteSourceUrl.TextChanged += new System.EventHandler(this.tbSharePointSiteUrl_TextChanged);
            this.tbSharePointSiteSourceUrl.Validated += new System.EventHandler(this.tbSharePointSiteSourceUrl_Validated);
            // 
            // buCopy
            // 
            this.buCopy.BackColor = System.Drawing.Color.LightSlateGray;
            this.buCopy.Font = new System.Drawing.Font("Calibri", 8F);
            this.buCopy.ForeColor = System.Drawing.Color.White;
            this.buCopy.Location = new System.Drawing.Point(5, 283);
            this.buCopy.Name = "buCopy";
            this.buCopy.Size = new System.Drawing.Size(75, 24);
            this.buCopy.TabIndex = 35;
            this.buCopy.Text = "Copy";
            this.buCopy.UseVisualStyleBackColor = false;
            this.buCopy.Click += new System.EventHandler(this.buCopy_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.llBrowseSource);
            this.groupBox1.Controls.Add(this.tbSharePointSiteSourceUrl);
            this.groupBox1.Location = new System.Drawing.Point(5, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(541, 45);
            this.groupBox1.TabIndex = 34;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SharePoint Source Site";
            // 
            // llBrowseSource
            // 
            this.llBrowseSource.AutoSize = true;
            this.llBrowseSource.LinkColor = System.Drawing.Color.FromArgb(27, 27, 133);
            this.llBrowseSource.Location = new System.Drawing.Point(482, 23);
            this.llBrowseSource.Name = "llBrowseSource";
            this.llBrowseSource.Size = new System.Drawing.Size(51, 13);
            this.llBrowseSource.TabIndex = 3;
            this.llBrowseSource.TabStop = true;
            this.llBrowseSource.Text = "Browse...";
            this.llBrowseSource.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llBrowse_LinkClicked);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.llBrowseDestination);
            this.groupBox2.Controls.Add(this.tbSharePointSiteDestinationUrl);
            this.groupBox2.Location = new System.Drawing.Point(5, 54);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(541, 45);
            this.groupBox2.TabIndex = 33;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "SharePoint Destination Site";
            // 
            // llBrowseDestination
            // 
            this.llBrowseDestination.AutoSize = true;
            this.llBrowseDestination.LinkColor = System.Drawing.Color.FromArgb(27, 27, 133);
            this.llBrowseDestination.Location = new System.Drawing.Point(482, 23);
            this.llBrowseDestination.Name = "llBrowseDestination";
            this.llBrowseDestination.Size = new System.Drawing.Size(51, 13);
            this.llBrowseDestination.TabIndex = 4;
            this.llBrowseDestination.TabStop = true;
            this.llBrowseDestination.Text = "Browse...";
            this.llBrowseDestination.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llBrowse_LinkClicked);
            // 
            // tbSharePointSiteDestinationUrl
            // 
            this.tbSharePointSiteDestinationUrl.Location = new System.Drawing.Point(7, 20);
            this.tbSharePointSiteDestinationUrl.Name = "tbSharePointSiteDestinationUrl";
            this.tbSharePointSiteDestinationUrl.Size = new System.Drawing.Size(469, 20);
            this.tbSharePointSiteDestinationUrl.TabIndex = 0;
            this.tbSharePointSiteDestinationUrl.TextChanged += new System.EventHandler(this.tbSharePointSiteUrl_TextChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbSourceSPGroup);
            this.groupBox3.Controls.Add(this.buRemoveMapping);
            this.groupBox3.Controls.Add(this.lbSPGroupsMappings);
            this.groupBox3.Controls.Add(this.buAddMapping);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.tbDestinationSPGroup);
            this.groupBox3.Location = new System.Drawing.Point(5, 105);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(541, 172);
            this.groupBox3.TabIndex = 35;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "SharePoint Source Destination";
            // 
            // cbSourceSPGroup
            // 
            this.cbSourceSPGroup.FormattingEnabled = true;
            this.cbSourceSPGroup.Location = new System.Drawing.Point(157, 23);
            this.cbSourceSPGroup.Name = "cbSourceSPGroup";
            this.cbSourceSPGroup.Size = new System.Drawing.Size(295, 21);
            this.cbSourceSPGroup.TabIndex = 39;
            // 
            // buRemoveMapping
            // 
            this.buRemoveMapping.BackColor = System.Drawing.Color.LightSlateGray;
            this.buRemoveMapping.Font = new System.Drawing.Font("Calibri", 8F);
            this.buRemoveMapping.ForeColor = System.Drawing.Color.White;
            this.buRemoveMapping.Location = new System.Drawing.Point(458, 102);
            this.buRemoveMapping.Name = "buRemoveMapping";
            this.buRemoveMapping.Size = new System.Drawing.Size(75, 41);
            this.buRemoveMapping.TabIndex = 38;
            this.buRemoveMapping.Text = "Remove Mappings";
            this.buRemoveMapping.UseVisualStyleBackColor = false;
            this.buRemoveMapping.Click += new System.EventHandler(this.buRemoveMapping_Click);
            // 
            // lbSPGroupsMappings
            // 
            this.lbSPGroupsMappings.FormattingEnabled = true;
            this.lbSPGroupsMappings.Location = new System.Drawing.Point(9, 81);
            this.lbSPGroupsMappings.Name = "lbSPGroupsMappings";
            this.lbSPGroupsMappings.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbSPGroupsMappings.Size = new System.Drawing.Size(443, 82);
            this.lbSPGroupsMappings.TabIndex = 37;
            // 
            // buAddMapping
            // 
            this.buAddMapping.BackColor = System.Drawing.Color.LightSlateGray;
            this.buAddMapping.Font = new System.Drawing.Font("Calibri", 8F);
            this.buAddMapping.ForeColor = System.Drawing.Color.White;
            this.buAddMapping.Location = new System.Drawing.Point(458, 29);
            this.buAddMapping.Name = "buAddMapping";
            this.buAddMapping.Size = new System.Drawing.Size(75, 35);
            this.buAddMapping.TabIndex = 36;
            this.buAddMapping.Text = "Add Mapping";
            this.buAddMapping.UseVisualStyleBackColor = false;
            this.buAddMapping.Click += new System.EventHandler(this.buAddMapping_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(141, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "SP Group in Destination Site";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "SP Group in Source Site";
            // 
            // tbDestinationSPGroup
            // 
            this.tbDestinationSPGroup.Location = new System.Drawing.Point(157, 53);
            this.tbDestinationSPGroup.Name = "tbDestinationSPGroup";
            this.tbDestinationSPGroup.Size = new System.Drawing.Size(295, 20);
            this.tbDestinationSPGroup.TabIndex = 1;
            // 
            // SecurityCopier
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lavender;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buCopy);
            this.Controls.Add(this.groupBox2);
            this.Name = "SecurityCopier";
            this.Size = new System.Drawing.Size(549, 319);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox tbSharePointSiteSourceUrl;
        private System.Windows.Forms.Button buCopy;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbSharePointSiteDestinationUrl;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox tbDestinationSPGroup;
        private System.Windows.Forms.ListBox lbSPGroupsMappings;
        private System.Windows.Forms.Button buAddMapping;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel llBrowseSource;
        private System.Windows.Forms.LinkLabel llBrowseDestination;
        private System.Windows.Forms.Button buRemoveMapping;
        private System.Windows.Forms.ComboBox cbSourceSPGroup;
    }
}
