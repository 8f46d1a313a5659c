/*
 * Shows a system-tray icon so the owner window can be hidden on close or minimize and brought back
 * later. Show creates the icon on first use through Init, which also builds the Restore/Exit menu
 * and subscribes to license activation updates. Double-click or Restore calls RestoreOwner, and
 * when the owner window reappears, Terminate unsubscribes and disposes the icon, so the next hide
 * builds a new one. Hiding is refused in quick-support mode and on the secure desktop. All members
 * share m_notifyIcon, which is null whenever no icon exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GalroLio.Common;
using GalroLio.Wpf.Properties;

// We have to name explicitly in order to avoid ambiguity between Application class
using Application = System.Windows.Application;
using GalroLio.CommonHelpers;


namespace GalroLio.Wpf
{
    public class AppNotifyIcon
    {
        private const string ClsName = "AppNotifyIcon";

        readonly IAppNotifyIconOwner m_owner;
        NotifyIcon m_notifyIcon;

        public AppNotifyIcon(IAppNotifyIconOwner owner)
        {
            m_owner = owner;
        }


        public bool ProcessSysClose()
        {
            return ProcessAction(RaConfig.Instance.AppFeaturesConfig.CloseToSysTray, Resources.strAppIsStillRunning);
        }


        public bool ProcessMinimize()
        {
            return ProcessAction(RaConfig.Instance.AppFeaturesConfig.MinimizeToSysTray, Resources.strAppIsInSysTray);
        }

        /// <summary>
        /// Passes true as the config flag and no balloon text, so the icon is shown silently and
        /// the owner is hidden whenever the quick-support and secure-desktop checks allow it.
        /// </summary>
        public bool Restore()
        {
            return ProcessAction(true, null);
        }

        public void ShowBaloonTip(string baloonTip)
        {
            // Never creates the icon: a tip is shown only while the icon already exists and is
            // visible, and it stays 10 seconds instead of Show's default 3.
            if (!Visible)
                return;

            Show(baloonTip, 10000);
        }

        private bool ProcessAction(bool configValue, string baloonTip)
        {
            bool result;
            try
            {
                // The config flag counts only outside quick-support mode and off the secure
                // desktop; a true result means the owner was actually hidden.
                result = (!GalroLioConfig.IsQuickSupport && !AppState.Instance.OnSecureDesktop) && configValue;

                if (result)
                {
                    // The icon is made visible before the owner window is hidden; Show logs its
                    // own failures, so hiding still runs if the icon could not be created.
                    Show(baloonTip);

                    m_owner.HideOwnerWindow();
                }
            }
            catch (Exception x)
            {
                Logger.Error("AppNotifyIcon.ProcessNotifyIcon", x);

                // Any failure reports false, so the caller treats the window as not hidden.
                result = false;
            }

            return result;
        }

        private void Init()
        {
            try
            {
                m_notifyIcon = new NotifyIcon();
                // Wraps the resource icon's handle in a new Icon object, which Terminate disposes
                // along with the menu.
                m_notifyIcon.Icon = Icon.FromHandle(Resources.mainicon.Handle);

                ContextMenuStrip contextMenu = new ContextMenuStrip();

                var restoreMenuItem = new ToolStripMenuItem("Restore", null, (sender, e) =>
                {
                    RestoreOwner();
                });

                var defaultMenuItem = new ToolStripSeparator();

                var exitMenuItem = new ToolStripMenuItem("Exit", null, (sender, e) =>
                {
                    m_owner.ShutdownApp("user called systray close command");
                });

                contextMenu.Items.AddRange(new ToolStripItem[] { restoreMenuItem, defaultMenuItem, exitMenuItem });

                m_notifyIcon.ContextMenuStrip = contextMenu;

                SetIconTexts();

                m_notifyIcon.DoubleClick += new EventHandler((sender, args) =>
                {
                    RestoreOwner();
                });

                // Subscribed here and removed in Terminate, so each Init after a Terminate
                // subscribes exactly once again.
                RaLicense.Instance.OnActivationInfoUpdated += OnActivationInfoUpdated;
            }
            catch (Exception x)
            {
                Logger.Error("AppNotifyIcon.InitNotifyIcon", x);
            }
        }

        public void OnActivationInfoUpdated(object sender, EventArgs args)
        {
            SetIconTexts();
        }

        void SetIconTexts()
        {
            // Lets the activation handler run harmlessly while no icon exists.
            if (m_notifyIcon == null)
                return;

            m_notifyIcon.Text = $"{RaLicenseDependantConfigStatic.ProductDisplayNameWithLicense}. {RaConfigStatic.BuildText(Resources.lblBuild_Text)}";
            m_notifyIcon.BalloonTipTitle = RaLicenseDependantConfigStatic.ProductDisplayNameWithLicense;

        }


        public void Terminate()
        {
            try
            {
                RaLicense.Instance.OnActivationInfoUpdated -= OnActivationInfoUpdated;

                if (m_notifyIcon != null)
                {
                    m_notifyIcon.Icon.Dispose();
                    m_notifyIcon.ContextMenuStrip.Dispose();
                    m_notifyIcon.Dispose();

                    // Nulling the field makes the next Show rebuild the icon through Init.
                    m_notifyIcon = null;
                }
            }
            catch (Exception x)
            {
                Logger.Error("AppNotifyIcon.Terminate", x);
            }
        }



        void Show(string baloonTip, int timeout = 3000)
        {
            try
            {
                if (m_notifyIcon == null)
                {
                    Init();
                }

                // Checked again because Init logs its exceptions instead of throwing, so the icon
                // may still be null.
                if (m_notifyIcon != null)
                {
                    m_notifyIcon.Visible = true;

                    if (!String.IsNullOrEmpty(baloonTip))
                    {
                        m_notifyIcon.BalloonTipText = baloonTip;
                        m_notifyIcon.ShowBalloonTip(timeout);
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Error("AppNotifyIcon.Show", x);
            }
        }

        public void RestoreOwner()
        {
            if (m_notifyIcon != null && m_notifyIcon.Visible)
            {
                // The icon is disposed only when the owner reports success; if the window could
                // not be shown, the tray icon stays.
                if (m_owner.ShowOwnerWindow())
                {
                    Terminate();
                }
            }
        }

        public bool Visible
        {
            get { return m_notifyIcon != null && m_notifyIcon.Visible; }
        }
    }
} // end of namespace GalroLio.Wpf
