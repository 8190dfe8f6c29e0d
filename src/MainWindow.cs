/*
 * Runs the app's single main window, which moves through a small set of screens (start, welcome,
 * VPN, about and key settings) by way of SwitchState, and starts or stops a tunnel through an
 * ITunnelService. A second launch hands data to the running window without any other channel: the
 * static WriteMessage stores a message through Settings and broadcasts a registered window
 * message, and the hook that OnSourceInitialized installs routes it to WndProc. WndProc brings the
 * window forward and, when the lParam flag is set, reads the stored message back and passes it to
 * InstallToken. The pages are created once and reused, and their button events are wired in the
 * constructor. Minimizing hides the window behind a tray icon, which is shown exactly while the
 * window is not visible.
 */
using AlviVan.Controls;
using AlviVan.Helpers;
using AlviVan.Pages;
using AlviVan.Properties;
using AlviVan.Services;
using AlviVan.Services.Models;

using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Forms = System.Windows.Forms;

namespace AlviVan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The two values below are markers placed in wParam and lParam, so WndProc can tell this
        /// app's broadcasts apart from other messages that arrive under the same message id.
        /// </summary>
        private const int HWND_BROADCAST = 65535;
        private const int WParam = 52685;
        private const int LParam = 61423;

        [DllImport("user32", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int RegisterWindowMessage(string lpString);
        [DllImport("user32.dll")]
        public static extern bool RegisterShellHookWindow(IntPtr handle);

        /// <summary>
        /// Stores the message first and then posts the broadcast, so a receiving window that reads
        /// the message can already find it. An empty message sends lParam zero, which makes the
        /// receiver only bring its window forward; any other message sends the LParam marker, which
        /// makes it read and install the stored text.
        /// </summary>
        public static void WriteMessage(string message)
        {
            Settings.WriteMessage(message);

            if (message == string.Empty)
            {
                PostMessage((IntPtr)HWND_BROADCAST, ShellHook, (IntPtr)WParam, IntPtr.Zero);
            }
            else
            {
                PostMessage((IntPtr)HWND_BROADCAST, ShellHook, (IntPtr)WParam, (IntPtr)LParam);
            }
        }

        /// <summary>
        /// Starts as Off, which matches the hidden sidebar margins that the constructor applies.
        /// </summary>
        SettingState SettingState = SettingState.Off;
        Forms.NotifyIcon NotifyIcon = new Forms.NotifyIcon();

        readonly Settings Settings = new Settings();
        readonly ITunnelService Tunnel = new ProcessTunnel("amneziawg.exe");

        /// <summary>
        /// Each page exists once for the window's lifetime, so text typed into a page stays there
        /// until the page's Clear is called.
        /// </summary>
        readonly PageWelcome PageWelcome = new PageWelcome();
        readonly PageSettings PageSettings = new PageSettings();
        readonly PageVPN PageVPN = new PageVPN();
        readonly PageAbout PageAbout = new PageAbout();

        private AppState AppState;

        /// <summary>
        /// The last window state that was not Minimized. It is restored when the window comes back
        /// from the tray. It starts at the enum default, WindowState.Normal.
        /// </summary>
        private WindowState _windowState;

        public bool Started;

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process, so the
        /// sending and receiving instances agree on this value.
        /// </summary>
        private static int ShellHook = RegisterWindowMessage("SHELLHOOK");

        public MainWindow()
        {
            InitializeComponent();
            InitTray();

            // The sidebar button stays hidden until a start, load or install outcome reveals it.
            ButtonSideBar.Visibility = Visibility.Hidden;
            ButtonReady.Visibility = Visibility.Hidden;
            ButtonSideBar.Margin = UI.BUTTON_SIDEBAR_MARGIN_HIDDEN;
            SideBar.Margin = UI.SIDEBAR_MARGIN_HIDDEN;

            PageWelcome.ToBot.Click += ToBot_Click;
            PageWelcome.ToSettings.Click += ToSettings_Click;

            PageVPN.ButtonVpn.Checked += Connect;
            PageVPN.ButtonVpn.Unchecked += Disconnect;
            PageVPN.ComboBoxVpnServer.SelectionChanged += VpnServer_Selected;

            PageAbout.PrivacyPolicy.Click += PrivacyPolicy_Click;
            PageAbout.TermsofService.Click += TermsofService_Click;

            PageSettings.Go2bot.Click += Go2bot_Click;
            PageSettings.InstallKey.Click += InstallKey_Click;
        }

        #region PageWelcome
        private async void ToBot_Click(object sender, RoutedEventArgs e)
        {
            await Process.StartAsync(Constants.Fntg);
        }

        private async void ToSettings_Click(object sender, RoutedEventArgs e)
        {
            await SwitchState(AppState.KeySettings);
        }
        #endregion

        #region PageVPN
        /// <summary>
        /// An inactive server does not start the tunnel. Instead the toggle is reverted and the
        /// user may open Constants.Fntg with every server ID joined by "-". For example, IDs 3 and
        /// 7 give "?start=mbapp_3-7".
        /// </summary>
        private async void Connect(object sender, RoutedEventArgs e)
        {
            var item = PageVPN.ComboBoxVpnServer.SelectedItem as VpnServer;
            if (item != null && !item.IsActive)
            {
                PageVPN.ButtonVpn.IsChecked = false;
                var result = RoundMessageBox.Show(this, Properties.Resources.ActivateKeyExplained, Properties.Resources.ActivateKeyTitle, Properties.Resources.ActivateKey, Properties.Resources.btnCancel);
                if (result == true)
                {
                    var qs = Settings.VpnServers.Select(x => x.ID);
                    await Process.StartAsync(new Uri(Constants.Fntg, "?start=mbapp_" + String.Join("-", qs)));
                }
                return;
            }

            // The button is disabled while the tunnel starts. Whether the start succeeds or
            // throws, the finally block sets the toggle from Tunnel.Status(), so it always shows
            // the real tunnel state.
            try
            {
                PageVPN.ButtonVpn.IsEnabled = false;
                await Tunnel.Start(Settings.ConfigFile);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
            finally
            {
                PageVPN.ButtonVpn.IsChecked = Tunnel.Status();
                PageVPN.ButtonVpn.IsEnabled = true;
            }
        }

        private async void Disconnect(object sender, RoutedEventArgs e)
        {
            try
            {
                PageVPN.ButtonVpn.IsEnabled = false;
                await Tunnel.Stop();
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
            finally
            {
                PageVPN.ButtonVpn.IsChecked = Tunnel.Status();
                PageVPN.ButtonVpn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes the chosen server's config and shows its date as dd.MM.yyyy after the Subscribe
        /// text. A running tunnel is restarted so it picks up the new config, while a stopped
        /// tunnel stays stopped.
        /// </summary>
        private async void VpnServer_Selected(object sender, SelectionChangedEventArgs e)
        {
            var item = PageVPN.ComboBoxVpnServer.SelectedItem as VpnServer;
            if (item == null) return;

            Settings.WriteConfig(item);

            PageVPN.DateTime.Content = $"{Properties.Resources.Subscribe}  {item.DateTime:dd.MM.yyyy}";

            if (Tunnel.Status())
            {
                try
                {
                    await Tunnel.Restart();
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
                finally
                {
                    PageVPN.ButtonVpn.IsChecked = Tunnel.Status();
                }
            }
        }
        #endregion

        #region PageAbout
        private async void PrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            await Process.StartAsync(Constants.Privacy);
        }

        private async void TermsofService_Click(object sender, RoutedEventArgs e)
        {
            await Process.StartAsync(Constants.Tos);
        }
        #endregion

        #region PageSettings
        /// <summary>
        /// While setup is still required there are no server IDs to send, so only the base address
        /// is opened. Otherwise the start parameter is built the same way as in Connect.
        /// </summary>
        private async void Go2bot_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.SetupRequired)
            {
                await Process.StartAsync(Constants.Fntg);
                return;
            }

            var qs = Settings.VpnServers.Select(x => x.ID);
            await Process.StartAsync(new Uri(Constants.Fntg, "?start=mbapp_" + String.Join("-", qs)));
        }

        private void InstallKey_Click(object sender, RoutedEventArgs e)
        {
            string token = PageSettings.GetToken();
            InstallToken(token);
        }
        #endregion

        /// <summary>
        /// Starts the state machine only after the first render, so the status label and the
        /// animations are already on screen.
        /// </summary>
        protected override async void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            await SwitchState(AppState.Start);
        }

        /// <summary>
        /// Each state has its own handler. Any value not listed here does nothing, and the await
        /// means the caller continues only after that state's animations or loading have finished.
        /// </summary>
        private async Task SwitchState(AppState appState)
        {
            switch (appState)
            {
                case AppState.Start:
                    await ToStart();
                    break;

                case AppState.Restart:
                    await ToStart(restart: true);
                    break;

                case AppState.Welocme:
                    await ToWelcome();
                    break;

                case AppState.Vpn:
                    ToVpn();
                    break;

                case AppState.About:
                    ToAbout();
                    break;

                case AppState.KeySettings:
                    ToKeySettings();
                    break;
            }
        }

        /// <summary>
        /// With restart set, the connection check is skipped. A failed check only shows its status
        /// and does not stop the loading step. Started becomes true on both the success path and
        /// the failure path.
        /// </summary>
        private async Task ToStart(bool restart = false)
        {
            AppState = AppState.Start;

            if (!restart)
            {
                GlobalHelper.Logger.Info("Check Connection...");
                ShowStatus(Properties.Resources.msgCheckConnection);
                var checkConnection = await Settings.CheckConnection();
                if (!checkConnection.Succeeded)
                {
                    GlobalHelper.Logger.Warn($"Check Connection, {checkConnection.Info.ResponseType}: {checkConnection.Info.Message}");
                    ShowStatus(checkConnection.Info.ResponseType);
                }
                else
                {
                    GlobalHelper.Logger.Info($"Check Connection, {checkConnection.Info.ResponseType}: {checkConnection.Info.Message}");
                }
            }

            GlobalHelper.Logger.Info("Loading...");
            ShowStatus(Properties.Resources.msgLoading);
            var loading = await Settings.Load();
            if (loading.Succeeded)
            {
                GlobalHelper.Logger.Info($"Loading, {loading.Info.ResponseType}: {loading.Info.Message}");
                HideStatus();

                // On restart the page is cleared and both transforms slide back to Y = 0 over 1 s.
                // This is the reverse of the 330 and -330 offsets set by ToWelcome. The 2 s wait
                // lets the slide finish before ToWelcome runs again.
                if (restart)
                {
                    MainFrame.Content = null;
                    ButtonSideBar.Visibility = Visibility.Hidden;
                    ButtonReady.Visibility = Visibility.Hidden;

                    var duration = TimeSpan.FromSeconds(1);
                    var animation = new Duration(duration);

                    var da = new DoubleAnimation(0, animation);
                    (MainGrid.FindName("BlueLigth") as TranslateTransform).BeginAnimation(TranslateTransform.YProperty, da);

                    var da1 = new DoubleAnimation(0, animation);
                    (MainLabel.FindName("MainLabelText") as TranslateTransform).BeginAnimation(TranslateTransform.YProperty, da1);

                    await Task.Delay(TimeSpan.FromSeconds(2));
                }

                await SwitchState(AppState.Welocme);
                Started = true;
                return;
            }

            // If loading fails, the sidebar button is made visible so the user can still reach the
            // settings and about pages.
            ButtonSideBar.Visibility = Visibility.Visible;
            GlobalHelper.Logger.Warn($"Loading, {loading.Info.ResponseType}: {loading.Info.Message}");
            ShowStatus(loading.Info.ResponseType);
            Started = true;
        }

        /// <summary>
        /// Slides BlueLigth down by 330 and MainLabelText up by 330 at the same time, over 0.5 s.
        /// </summary>
        private async Task ToWelcome()
        {
            var animation = TimeSpan.FromSeconds(0.5);
            var at = new Duration(animation);

            var da = new DoubleAnimation(330, at);
            (MainGrid.FindName("BlueLigth") as TranslateTransform).BeginAnimation(TranslateTransform.YProperty, da);

            var da1 = new DoubleAnimation(-330, at);
            (MainLabel.FindName("MainLabelText") as TranslateTransform).BeginAnimation(TranslateTransform.YProperty, da1);

            // The next page is shown only after the 0.5 s slide finishes: the welcome page while
            // no key is installed, else the VPN page.
            await Task.Delay(animation);
            if (Settings.SetupRequired)
                MainFrame.Content = PageWelcome;
            else
                await SwitchState(AppState.Vpn);
        }

        /// <summary>
        /// The server list is reloaded from Settings every time, so servers added by a newly
        /// installed token appear in the list.
        /// </summary>
        private void ToVpn()
        {
            PageVPN.SetVpnServers(Settings.VpnServers);
            MainFrame.Content = PageVPN;
            AppState = AppState.Vpn;
            ButtonSideBar.Visibility = Visibility.Visible;
            ButtonReady.Visibility = Visibility.Hidden;
        }

        private void ToAbout()
        {
            ButtonReady.Visibility = Visibility.Visible;
            MainFrame.Content = PageAbout;
            AppState = AppState.About;
        }

        private void ToKeySettings()
        {
            MainFrame.Content = PageSettings;
            ButtonReady.Visibility = Visibility.Visible;
            AppState = AppState.KeySettings;
        }

        /// <summary>
        /// Flips the sidebar between shown and hidden by animating the margins of both the sidebar
        /// and its button. The final await lets ButtonSideBar_Click keep the button disabled until
        /// the 0.5 s animation ends, so two toggles cannot overlap.
        /// </summary>
        private async Task TurnSideBar()
        {
            var animation = TimeSpan.FromSeconds(0.5);
            var at = new Duration(animation);

            switch (SettingState)
            {
                case SettingState.On:
                    var da = new ThicknessAnimation(UI.BUTTON_SIDEBAR_MARGIN_HIDDEN, at);
                    ButtonSideBar.BeginAnimation(MarginProperty, da);

                    var da1 = new ThicknessAnimation(UI.SIDEBAR_MARGIN_HIDDEN, at);
                    SideBar.BeginAnimation(MarginProperty, da1);

                    SettingState = SettingState.Off;
                    break;

                case SettingState.Off:
                    var da2 = new ThicknessAnimation(UI.BUTTON_SIDEBAR_MARGIN_VISIBLE, at);
                    ButtonSideBar.BeginAnimation(MarginProperty, da2);

                    var da3 = new ThicknessAnimation(UI.SIDEBAR_MARGIN_VISIBLE, at);
                    SideBar.BeginAnimation(MarginProperty, da3);

                    SettingState = SettingState.On;
                    break;
            }

            await Task.Delay(animation);
        }

        public void ShowError(string message)
        {
            RoundMessageBox.Show(this, message, Properties.Resources.Error, MessageBoxButton.OK);
        }

        /// <summary>
        /// Looks up the resource named "msg" plus the enum name. For example, TokenUsed gives
        /// "msgTokenUsed". OK goes to the status label and the error kinds open a dialog, while
        /// RetryLater and any value not listed show nothing.
        /// </summary>
        public void ShowStatus(ResponseType response)
        {
            var key = $"msg{response}";
            var msg = Properties.Resources.ResourceManager.GetString(key);
            switch (response)
            {
                case ResponseType.OK:
                    ShowStatus(msg);
                    break;

                case ResponseType.Unauthorized:
                    ShowError(msg);
                    break;

                case ResponseType.InternetUnreachable:
                    ShowError(msg);
                    break;

                case ResponseType.BackendUnreachable:
                    ShowError(msg);
                    break;

                case ResponseType.TokenUsed:
                    ShowError(msg);
                    break;

                case ResponseType.Exception:
                    ShowError(msg);
                    break;

                case ResponseType.UnExpectedResponse:
                    ShowError(msg);
                    break;

                case ResponseType.RetryLater:
                    break;
            }
        }

        public void ShowStatus(string msg)
        {
            StatusLabel.Content = msg;
            StatusLabel.Visibility = Visibility.Visible;
        }

        public void HideStatus()
        {
            StatusLabel.Content = "";
            StatusLabel.Visibility = Visibility.Hidden;
        }

        #region Tray
        /// <summary>
        /// The icon is the one associated with the running executable's file. The tooltip and the
        /// balloon title both use the tunnel name.
        /// </summary>
        private void InitTray()
        {
            NotifyIcon.BalloonTipText = Properties.Resources.TrayExplained;
            NotifyIcon.BalloonTipTitle = Settings.TunnelName;
            NotifyIcon.Text = Settings.TunnelName;
            NotifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            NotifyIcon.Click += NotifyIcon_Click;
        }

        /// <summary>
        /// The tray icon is visible exactly while the window is not visible.
        /// </summary>
        private void CheckTrayIcon()
        {
            ShowTrayIcon(!IsVisible);
        }

        /// <summary>
        /// NotifyIcon is null after ButtonClose_Click disposes it, and visibility changes can still
        /// fire during the close, so the check is needed.
        /// </summary>
        private void ShowTrayIcon(bool show)
        {
            if (NotifyIcon != null)
                NotifyIcon.Visible = show;
        }
        #endregion tray

        #region Events
        /// <summary>
        /// DragMove is called only for the left button, because DragMove requires the left button
        /// to be pressed.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The window handle exists only from this point on, so both the shell hook registration
        /// and the WndProc hook must be set up here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var handle = new WindowInteropHelper(this).Handle;
            RegisterShellHookWindow(handle);
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// A minimized window is shown again and restored to its remembered state. Setting Topmost
        /// to true and then to false brings it in front of other windows. The method returns zero
        /// without setting handled, so WPF still processes every message as usual.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == ShellHook && wParam.ToInt32() == WParam)
            {
                if (WindowState == WindowState.Minimized)
                {
                    Show();
                    this.WindowState = _windowState;
                }

                Activate();
                Topmost = true;
                Topmost = false;
                this.Focus();

                if (lParam.ToInt32() == LParam)
                {
                    string token = Settings.ReadMessage();
                    InstallToken(token);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The token is parsed first, and an empty result is reported as Unauthorized. When the
        /// call comes from outside the settings page, the window switches to that page and the
        /// token is shown there before the install, so the user can see what is being installed.
        /// </summary>
        public async void InstallToken(string token)
        {
            GlobalHelper.Logger.Info("Installing Token...");
            token = StringHelper.ParseToken(token);

            if (token == string.Empty)
            {
                GlobalHelper.Logger.Info("Token is Empty");
                ShowStatus(ResponseType.Unauthorized);
                return;
            }

            if (AppState != AppState.KeySettings)
            {
                await SwitchState(AppState.KeySettings);
                PageSettings.Clear();
                PageSettings.SetToken(token);
            }

            var result = await Settings.InstallToken(token);

            // On success the page is cleared and the VPN page opens. On failure the sidebar button
            // is revealed and the response is reported through ShowStatus.
            if (result.Succeeded)
            {
                GlobalHelper.Logger.Info($"Installed token, {result.Info.ResponseType}: {result.Info.Message}");
                PageSettings.Clear();
                await SwitchState(AppState.Vpn);
                return;
            }

            ButtonSideBar.Visibility = Visibility.Visible;
            GlobalHelper.Logger.Warn($"Unable to Install token, {result.Info.ResponseType}: {result.Info.Message}");
            ShowStatus(result.Info.ResponseType);
        }

        #region common
        /// <summary>
        /// Stops a running tunnel before closing. A failed stop shows an error, but the close still
        /// goes ahead. The tray icon is disposed and set to null so it does not stay in the tray,
        /// and so later handlers skip it.
        /// </summary>
        private async void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            if (Tunnel.Status())
            {
                try
                {
                    await Tunnel.Stop();
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }

            NotifyIcon.Dispose();
            NotifyIcon = null;

            SystemCommands.CloseWindow(this);
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// The button is disabled for the whole animation, which prevents a second click from
        /// starting another toggle before the first one finishes.
        /// </summary>
        private async void ButtonSideBar_Click(object sender, RoutedEventArgs e)
        {
            ButtonSideBar.IsEnabled = false;
            await TurnSideBar();
            ButtonSideBar.IsEnabled = true;
        }

        private async void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            await SwitchState(AppState.KeySettings);
        }

        private async void ButtonSupport_Click(object sender, RoutedEventArgs e)
        {
            await Process.StartAsync(Constants.FntgSupport);
        }

        private async void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            await SwitchState(AppState.About);
        }

        private async void ButtonReady_Click(object sender, RoutedEventArgs e)
        {
            await SwitchState(AppState.Vpn);
        }

        #endregion common

        #region Tray
        /// <summary>
        /// A minimized window is hidden behind the tray icon, and a balloon is shown for 2000 ms.
        /// Any other state is remembered so that later restores return to it. For example, a
        /// maximized window that is minimized comes back maximized.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs args)
        {
            if (WindowState == WindowState.Minimized)
            {
                Hide();

                if (NotifyIcon != null)
                    NotifyIcon.ShowBalloonTip(2000);
            }
            else
                _windowState = WindowState;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            CheckTrayIcon();
        }

        /// <summary>
        /// Restores the window from the tray to its last state that was not Minimized.
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            Show();
            WindowState = _windowState;
        }
        #endregion tray
        #endregion event
    }
}
