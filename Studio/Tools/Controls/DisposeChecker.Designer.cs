namespace RENLAVO.SharePoint.RADStudio.Tools.Controls
{
    partial class DisposeChecker
    {
        private System.ComponentModel.IContainer components = null;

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
            this.tbOutputResults = new System.Windows.Forms.TextBox();
            this.buCheckAssemblies = new System.Windows.Forms.Button();
            this.llAssembliesSelectPath = new System.Windows.Forms.LinkLabel();
            this.tbAssembliesPath = new System.Windows.Forms.TextBox();
            this.tbOutputOptionsXMLPath = new System.Windows.Forms.TextBox();
            this.llOutputOptionsSelectXMLPath = new System.Windows.Forms.LinkLabel();
            this.cbAssembliesLoopInDirectory = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbOpenXMLAfterCheck = new System.Windows.Forms.CheckBox();
            this.cbOutputOptionsDebugParameter = new System.Windows.Forms.CheckBox();
            this.cbOutputOptionsXMLOutput = new System.Windows.Forms.CheckBox();
            this.fbd = new System.Windows.Forms.FolderBrowserDialog();
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbOutputResults
            // 
            this.tbOutputResults.AcceptsReturn = true;
            this.tbOutputResults.Font = new System.Drawing.Font("Calibri", 8F);
            this.tbOutputResults.Location = new System.Drawing.Point(7, 247);
            this.tbOutputResults.Multiline = true;
            this.tbOutputResults.Name = "tbOutputResults";
            this.tbOutputResults.Size = new System.Drawing.Size(602, 196);
            this.tbOutputResults.TabIndex = 0;
            // 
            // buCheckAssemblies
            // 
            this.buCheckAssemblies.BackColor = System.Drawing.Color.LightSlateGray;
            this.buCheckAssemblies.Font = new System.Drawing.Font("Calibri", 8F);
            this.buCheckAssemblies.ForeColor = System.Drawing.Color.Ivory;
            this.buCheckAssemblies.Location = new System.Drawing.Point(7, 195);
            this.buCheckAssemblies.Name = "buCheckAssemblies";
            this.buCheckAssemblies.Size = new System.Drawing.Size(602, 23);
            this.buCheckAssemblies.TabIndex = 1;
            this.buCheckAssemblies.Text = "Check Assemblies";
            this.buCheckAssemblies.UseVisualStyleBackColor = false;
            this.buCheckAssemblies.Click += new System.EventHandler(this.buCheckAssemblies_Click);
            // 
            // llAssembliesSelectPath
            // 
            this.llAssembliesSelectPath.AutoSize = true;
            this.llAssembliesSelectPath.Font = new System.Drawing.Font("Calibri", 8F);
            this.llAssembliesSelectPath.LinkColor = System.Drawing.Color.DarkSlateGray;
            this.llAssembliesSelectPath.Location = new System.Drawing.Point(552, 23);
            this.llAssembliesSelectPath.Name = "llAssembliesSelectPath";
            this.llAssembliesSelectPath.Size = new System.Drawing.Size(45, 13);
            this.llAssembliesSelectPath.TabIndex = 2;
            this.llAssembliesSelectPath.TabStop = true;
            this.llAssembliesSelectPath.Text = "Select...";
            this.llAssembliesSelectPath.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llAssembliesSelectPath_LinkClicked);
            // 
            // tbAssembliesPath
            // 
            this.tbAssembliesPath.Font = new System.Drawing.Font("Calibri", 8F);
            this.tbAssembliesPath.Location = new System.Drawing.Point(143, 20);
            this.tbAssembliesPath.Name = "tbAssembliesPath";
            this.tbAssembliesPath.Size = new System.Drawing.Size(403, 21);
            this.tbAssembliesPath.TabIndex = 3;
            // 
            // tbOutputOptionsXMLPath
            // 
            this.tbOutputOptionsXMLPath.Enabled = false;
            this.tbOutputOptionsXMLPath.Font = new System.Drawing.Font("Calibri", 8F);
            this.tbOutputOptionsXMLPath.Location = new System.Drawing.Point(143, 17);
            this.tbOutputOptionsXMLPath.Name = "tbOutputOptionsXMLPath";
            this.tbOutputOptionsXMLPath.Size = new System.Drawing.Size(403, 21);
            this.tbOutputOptionsXMLPath.TabIndex = 4;
            // 
            // llOutputOptionsSelectXMLPath
            // 
            this.llOutputOptionsSelectXMLPath.AutoSize = true;
            this.llOutputOptionsSelectXMLPath.Enabled = false;
            this.llOutputOptionsSelectXMLPath.Font = new System.Drawing.Font("Calibri", 8F);
            this.llOutputOptionsSelectXMLPath.LinkColor = System.Drawing.Color.DarkSlateGray;
            this.llOutputOptionsSelectXMLPath.Location = new System.Drawing.Point(552, 20);
            this.llOutputOptionsSelectXMLPath.Name = "llOutputOptionsSelectXMLPath";
            this.llOutputOptionsSelectXMLPath.Size = new System.Drawing.Size(45, 13);
            this.llOutputOptionsSelectXMLPath.TabIndex = 5;
            this.llOutputOptionsSelectXMLPath.TabStop = true;
            this.llOutputOptionsSelectXMLPath.Text = "Select...";
            this.llOutputOptionsSelectXMLPath.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llOutputOptionsSelectXMLPath_LinkClicked);
            // 
            // cbAssembliesLoopInDirectory
            // 
            this.cbAssembliesLoopInDirectory.AutoSize = true;
            this.cbAssembliesLoopInDirectory.Font = new System.Drawing.Font("Calibri", 8F);
            this.cbAssembliesLoopInDirectory.Location = new System.Drawing.Point(9, 47);
            this.cbAssembliesLoopInDirectory.Name = "cbAssembliesLoopInDirectory";
            this.cbAssembliesLoopInDirectory.Size = new System.Drawing.Size(180, 17);
            this.cbAssembliesLoopInDirectory.TabIndex = 6;
            this.cbAssembliesLoopInDirectory.Text = "Check all assemblies in directory";
            this.cbAssembliesLoopInDirectory.UseVisualStyleBackColor = true;
            this.cbAssembliesLoopInDirectory.CheckedChanged += new System.EventHandler(this.cbAssembliesLoopInDirectory_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(374, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Dispose Checker - Based on SPDisposeChecker Tool (CodePlex)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Calibri", 8F, System.Drawing.FontStyle.Underline);
            this.label2.Location = new System.Drawing.Point(4, 231);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Results:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.llAssembliesSelectPath);
            this.groupBox1.Controls.Add(this.tbAssembliesPath);
            this.groupBox1.Controls.Add(this.cbAssembliesLoopInDirectory);
            this.groupBox1.Font = new System.Drawing.Font("Calibri", 8F);
            this.groupBox1.Location = new System.Drawing.Point(7, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(602, 73);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Assemblies";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(112, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Assembly (-ies) Path(s)";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbOpenXMLAfterCheck);
            this.groupBox2.Controls.Add(this.cbOutputOptionsDebugParameter);
            this.groupBox2.Controls.Add(this.cbOutputOptionsXMLOutput);
            this.groupBox2.Controls.Add(this.llOutputOptionsSelectXMLPath);
            this.groupBox2.Controls.Add(this.tbOutputOptionsXMLPath);
            this.groupBox2.Font = new System.Drawing.Font("Calibri", 8F);
            this.groupBox2.Location = new System.Drawing.Point(7, 119);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(602, 70);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Output options";
            // 
            // cbOpenXMLAfterCheck
            // 
            this.cbOpenXMLAfterCheck.AutoSize = true;
            this.cbOpenXMLAfterCheck.Enabled = false;
            this.cbOpenXMLAfterCheck.Font = new System.Drawing.Font("Calibri", 8F);
            this.cbOpenXMLAfterCheck.Location = new System.Drawing.Point(9, 47);
            this.cbOpenXMLAfterCheck.Name = "cbOpenXMLAfterCheck";
            this.cbOpenXMLAfterCheck.Size = new System.Drawing.Size(179, 17);
            this.cbOpenXMLAfterCheck.TabIndex = 15;
            this.cbOpenXMLAfterCheck.Text = "Open XML Output file after check";
            this.cbOpenXMLAfterCheck.UseVisualStyleBackColor = true;
            // 
            // cbOutputOptionsDebugParameter
            // 
            this.cbOutputOptionsDebugParameter.AutoSize = true;
            this.cbOutputOptionsDebugParameter.Font = new System.Drawing.Font("Calibri", 8F);
            this.cbOutputOptionsDebugParameter.Location = new System.Drawing.Point(410, 47);
            this.cbOutputOptionsDebugParameter.Name = "cbOutputOptionsDebugParameter";
            this.cbOutputOptionsDebugParameter.Size = new System.Drawing.Size(136, 17);
            this.cbOutputOptionsDebugParameter.TabIndex = 14;
            this.cbOutputOptionsDebugParameter.Text = "Use \"debug\" parameter";
            this.cbOutputOptionsDebugParameter.UseVisualStyleBackColor = true;
            // 
            // cbOutputOptionsXMLOutput
            // 
            this.cbOutputOptionsXMLOutput.AutoSize = true;
            this.cbOutputOptionsXMLOutput.Font = new System.Drawing.Font("Calibri", 8F);
            this.cbOutputOptionsXMLOutput.Location = new System.Drawing.Point(9, 19);
            this.cbOutputOptionsXMLOutput.Name = "cbOutputOptionsXMLOutput";
            this.cbOutputOptionsXMLOutput.Size = new System.Drawing.Size(127, 17);
            this.cbOutputOptionsXMLOutput.TabIndex = 10;
            this.cbOutputOptionsXMLOutput.Text = "Generate XML output";
            this.cbOutputOptionsXMLOutput.UseVisualStyleBackColor = true;
            this.cbOutputOptionsXMLOutput.CheckedChanged += new System.EventHandler(this.cbOutputOptionsXMLOutput_CheckedChanged);
            // 
            // DisposeChecker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lavender;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buCheckAssemblies);
            this.Controls.Add(this.tbOutputResults);
            this.Name = "DisposeChecker";
            this.Size = new System.Drawing.Size(620, 457);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tbOutputResults;
        private System.Windows.Forms.Button buCheckAssemblies;
        private System.Windows.Forms.LinkLabel llAssembliesSelectPath;
        private System.Windows.Forms.TextBox tbAssembliesPath;
        private System.Windows.Forms.TextBox tbOutputOptionsXMLPath;
        private System.Windows.Forms.LinkLabel llOutputOptionsSelectXMLPath;
        private System.Windows.Forms.CheckBox cbAssembliesLoopInDirectory;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbOutputOptionsDebugParameter;
        private System.Windows.Forms.CheckBox cbOutputOptionsXMLOutput;
        private System.Windows.Forms.CheckBox cbOpenXMLAfterCheck;
        private System.Windows.Forms.FolderBrowserDialog fbd;
        private System.Windows.Forms.OpenFileDialog ofd;
    }
}
