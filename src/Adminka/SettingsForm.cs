/*
 * Fills the list box from Configuration.GetSites and mirrors each change to both sides: Add and
 * Remove call Configuration first, then update the list box. Selecting an entry hands that site to
 * the property grid.
 */
using System;
using System.Windows.Forms;

namespace Velvavan.Adminka
{
	/// <summary>
	/// Modal dialog over Configuration's live list of sites: Add and Remove change the list at once
	/// and the grid edits the selected site. The caller saves on OK and reloads on Cancel.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox sites;
		private System.Windows.Forms.PropertyGrid siteProperties;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public SettingsForm()
		{
			InitializeComponent();

			// Setting SelectedIndex to 0 raises SelectedIndexChanged, which fills the grid. With
			// no sites, the grid stays empty.
			sites.Items.AddRange(Configuration.GetSites());
			if (sites.Items.Count > 0)
				sites.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.sites = new System.Windows.Forms.ListBox();
			this.siteProperties = new System.Windows.Forms.PropertyGrid();
			this.addButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// sites
			// 
			this.sites.Location = new System.Drawing.Point(8, 8);
			this.sites.Name = "sites";
			this.sites.Size = new System.Drawing.Size(160, 212);
			this.sites.TabIndex = 0;
			this.sites.SelectedIndexChanged += new System.EventHandler(this.sites_SelectedIndexChanged);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(8, 228);
			this.addButton.Name = "addButton";
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Add";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point(92, 228);
			this.removeButton.Name = "removeButton";
			this.removeButton.TabIndex = 2;
			this.removeButton.Text = "Remove";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// siteProperties
			// 
			this.siteProperties.Location = new System.Drawing.Point(176, 8);
			this.siteProperties.Name = "siteProperties";
			this.siteProperties.Size = new System.Drawing.Size(296, 244);
			this.siteProperties.TabIndex = 3;
			this.siteProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.siteProperties_PropertyValueChanged);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(316, 260);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 4;
			this.okButton.Text = "Ok";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(396, 260);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// SettingsForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(480, 292);
			this.Controls.Add(this.sites);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.siteProperties);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SettingsForm";
			this.Text = "Adminka settings";
			this.ResumeLayout(false);
		}
		#endregion

		private void sites_SelectedIndexChanged(object sender, EventArgs e)
		{
			siteProperties.SelectedObject = sites.SelectedItem;
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			SiteConfiguration site = new SiteConfiguration();
			Configuration.AddSite(site);
			// ListBox.Items.Add returns the index of the new entry, so the new site is selected
			// and shows in the grid at once.
			sites.SelectedIndex = sites.Items.Add(site);
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			SiteConfiguration site = sites.SelectedItem as SiteConfiguration;
			if (site == null)
				return;
			Configuration.RemoveSite(site);
			sites.Items.Remove(site);
			// The grid is pointed at whatever the list box now selects, null included, so it no
			// longer shows the removed site.
			siteProperties.SelectedObject = sites.SelectedItem;
		}

		/// <summary>
		/// The list shows each site by its domain, so an edited site is put back to show the new one.
		/// </summary>
		private void siteProperties_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Assigning an item back to its own index makes the list box draw its text again.
			sites.Items[sites.SelectedIndex] = sites.SelectedItem;
		}
	}
}
