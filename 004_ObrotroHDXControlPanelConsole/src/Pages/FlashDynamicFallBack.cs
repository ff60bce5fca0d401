/*
 * Lists the URLs held in the DynamicBlacklist registry values for the current user and lets them
 * be cleared. Two WMI watchers observe registry changes under the PseudoServer subtree in
 * HKEY_USERS for the user's SID, one at the plain path and one at its nested copy under the
 * InternetRegistry path. Any change triggers UpdateListbox, which reads both DynamicBlacklist keys
 * through HKEY_CURRENT_USER and refills the list. The watchers are started in the constructor,
 * stopped and restarted around clearing and when the page's visibility changes, and disposed in
 * DisposeImpl.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class FlashDynamicFallBack : Page
    {
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ListBox urlList;
        private System.Windows.Forms.Button clearButton;
        /// <summary>
        /// Identity of the running user; its SID string builds both WMI query paths and the nested
        /// registry path, so it must be set before any of them.
        /// </summary>
        private WindowsIdentity currentUser;
        /// <summary>
        /// Watches the plain PseudoServer subtree; left null when creating or starting it fails, so
        /// every later use checks for null first.
        /// </summary>
        private System.Management.ManagementEventWatcher watcher1;
        /// <summary>
        /// Watches the nested PseudoServer copy under the InternetRegistry path; null on failure,
        /// like watcher1.
        /// </summary>
        private System.Management.ManagementEventWatcher watcher2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.urlList = new System.Windows.Forms.ListBox();
            this.clearButton = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.urlList);
            this.flowLayoutPanel1.Controls.Add(this.clearButton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(400, 390);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.VisibleChanged += new System.EventHandler(this.flowLayoutPanel1_VisibleChanged);
            // 
            // urlList
            // 
            this.urlList.FormattingEnabled = true;
            this.urlList.Location = new System.Drawing.Point(0, 3);
            this.urlList.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.urlList.Name = "urlList";
            this.urlList.Size = new System.Drawing.Size(400, 238);
            this.urlList.TabIndex = 0;
            // 
            // clearButton
            // 
            this.clearButton.Location = new System.Drawing.Point(3, 247);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.TabIndex = 1;
            this.clearButton.Text = "Clear";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // FlashDynamicFallBack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FlashDynamicFallBack";
            this.Size = new System.Drawing.Size(400, 390);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        public FlashDynamicFallBack()
        {
            InitializeComponent();
            try
            {
                this.currentUser = WindowsIdentity.GetCurrent();
                // RegistryTreeChangeEvent fires for a change anywhere under RootPath. Each C#
                // "\\\\" yields a doubled backslash in the WQL text, which WQL string literals
                // need to stand for a single backslash.
                String queryString = "SELECT * FROM RegistryTreeChangeEvent WHERE "
                    + "Hive = 'HKEY_USERS' AND RootPath = '" + this.currentUser.User.Value + "\\\\Software\\\\Obrotro\\\\HdxMediaStreamForFlash\\\\Server\\\\PseudoServer'";

                WqlEventQuery query = new WqlEventQuery(queryString);

                watcher1 = new ManagementEventWatcher(query);
                watcher1.EventArrived += new EventArrivedEventHandler(HandleEvent);
                // Start listening for events 
                watcher1.Start();
            }
            catch (Exception f)
            {
                watcher1 = null;
                Trace.WriteLine("FlashDynamicFallBack - An error occurred: " + f.Message);
            }
            try
            {
                // Same query against the second location, whose path embeds the user's SID twice:
                // once as the hive root and once inside the InternetRegistry path.
                String queryString = "SELECT * FROM RegistryTreeChangeEvent WHERE "
                     + "Hive = 'HKEY_USERS' AND RootPath = '" + this.currentUser.User.Value +
                     "\\\\Software\\\\Microsoft\\\\Internet Explorer\\\\InternetRegistry\\\\REGISTRY\\\\USER\\\\" + this.currentUser.User.Value + 
                     "\\\\Software\\\\Obrotro\\\\HdxMediaStreamForFlash\\\\Server\\\\PseudoServer'";
                
                WqlEventQuery query = new WqlEventQuery(queryString);

                watcher2 = new ManagementEventWatcher(query);
                watcher2.EventArrived += new EventArrivedEventHandler(HandleEvent);
                // Start listening for events 
                watcher2.Start();
            }
            catch (Exception f)
            {
                watcher2 = null;
                Trace.WriteLine("FlashDynamicFallBack - An error occurred: " + f.Message);
            }
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            // Display texts and icon are filled in after the base Init, and the list is read once
            // so the page has content before any change event arrives.
            pageLinkName = Resources.FLASHPAGE_DYNAMICFALLBACK_LINKNAME;
            pageTitle = Resources.FLASHPAGE_DYNAMICFALLBACK_TITLE;
            pageDescription = Resources.FLASHPAGE_DYNAMICFALLBACK_DESCRIPTION;
            icon = Resources.audio_output;
            UpdateListbox();
        }

        /// <summary>
        /// WMI raises events on a worker thread, so the list box is refreshed through Invoke on the
        /// UI thread. Before the page has a window there is nothing to invoke on; showing the page
        /// refreshes the list.
        /// </summary>
        private void HandleEvent(object sender, EventArrivedEventArgs e)
        {
            if (IsHandleCreated)
                Invoke(new updateListBoxDelegate(UpdateListbox));
        }

        /// <summary>
        /// The watchers are stopped first so that deleting values doesn't raise a change event, and
        /// a queued list refresh, for every removal; the list is refreshed once afterwards and
        /// watching resumes.
        /// </summary>
        private void clearButton_Click(object sender, EventArgs e)
        {
            WatcherStop();
            ClearRegistry();
            UpdateListbox();
            WatcherStart();
        }

        /// <summary>
        /// Deletes every value under both DynamicBlacklist keys but keeps the keys themselves. A
        /// missing key is skipped, passing false to DeleteValue ignores a value that is already
        /// gone, and any other error is shown to the user in a message box.
        /// </summary>
        private void ClearRegistry()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist", true);
                if ((key != null) && (key.ValueCount > 0))
                {
                    string[] names = key.GetValueNames();
                    foreach (string name in names)
                    {
                        key.DeleteValue(name, false);
                    }
                }
                if (key != null) key.Close();
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\InternetRegistry\REGISTRY\USER\" + currentUser.User.Value + @"\Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist", true);
                if ((key != null) && (key.ValueCount > 0))
                {
                    string[] names = key.GetValueNames();
                    foreach (string name in names)
                    {
                        key.DeleteValue(name, false);
                    }
                }
                if (key != null) key.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Refills the list with the value names, not their data, of both DynamicBlacklist keys:
        /// first the plain key, then the nested one, so a name stored in both appears twice. A
        /// missing key adds nothing.
        /// </summary>
        private void UpdateListbox()
        {
            try
            {
                urlList.Items.Clear();
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist", false);
                if (key != null)
                {
                    string[] names = key.GetValueNames();
                    foreach (string name in names)
                    {
                        urlList.Items.Add(name);
                    }
                    key.Close();
                }
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\InternetRegistry\REGISTRY\USER\" + currentUser.User.Value + @"\Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist", false);
                if (key != null)
                {
                    string[] names = key.GetValueNames();
                    foreach (string name in names)
                    {
                        urlList.Items.Add(name);
                    }
                    key.Close();
                }
                // With zero entries in both keys the Clear button is disabled, since there is
                // nothing to delete.
                clearButton.Enabled = urlList.Items.Count > 0;
            }
            catch (Exception e)
            {
                // A failure is only traced, so the list can stay partly filled.
                Trace.WriteLine("Fail to update blacklist " + e.Message);
            }
        }

        /// <summary>
        /// Watchers are stopped before being disposed, and the identity is released last.
        /// </summary>
        protected override void DisposeImpl()
        {
            WatcherStop();
            if (watcher1 != null) watcher1.Dispose();
            if (watcher2 != null) watcher2.Dispose();
            if (currentUser != null) currentUser.Dispose();
        }

        /// <summary>
        /// The list is refreshed on every visibility change, which picks up edits made while the
        /// watchers were stopped. Watching runs only while the page itself is visible.
        /// </summary>
        private void flowLayoutPanel1_VisibleChanged(object sender, EventArgs e)
        {
            UpdateListbox();
            if (this.Visible)
            {
                WatcherStart();
            }
            else
            {
                WatcherStop();
            }
        }

        private void WatcherStop()
        {
            if (watcher1 != null) watcher1.Stop();
            if (watcher2 != null) watcher2.Stop();
        }

        private void WatcherStart()
        {
            if (watcher1 != null) watcher1.Start();
            if (watcher2 != null) watcher2.Start();
        }


    }
}
