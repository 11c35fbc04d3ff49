/*
 * Shows a pop-up notification built from a StreamInfo. It fills the text and thumbnail, adjusts
 * the layout for the alert type, and can play a sound configured on the MainWindow. It closes
 * itself after displayTime seconds. A click, or an autoPageShow call with a null source, leads to
 * showPage. With a null source and a positive delayTime, showPage is deferred by a
 * System.Timers.Timer. showPage calls the static openPage, which builds the page URL from the type
 * and liveAddress. openPage then launches either the configured browser or the default handler on
 * the opener's UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics;
using System.Timers;

namespace cyteRa
{
    /// <summary>
    /// Alert.xaml の相互作用ロジック
    /// </summary>
    public partial class Alert : Window
    {
        /// <summary>
        /// Player owned by this window; alert_Closing stops it so the sound does not outlive the
        /// window.
        /// </summary>
        private WMPLib.WindowsMediaPlayer player = new WMPLib.WindowsMediaPlayer();
        /// <summary>
        /// Closes the window after si.displayTime seconds.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Id part that openPage appends to the service URL; the literal "test" selects fixed
        /// sample pages instead.
        /// </summary>
        public string liveAddress;
        private string browserPath;

        /// <summary>
        /// Source of the sound settings, the browser settings and twitterUserID.
        /// </summary>
        private MainWindow opener;

        private StreamInfo si;

        /// <summary>
        /// Delay timer; it stays null until autoPageShow defers a page, and showPage disables it.
        /// </summary>
        private Timer t;

        public Alert(MainWindow opener,StreamInfo si)
        {
            InitializeComponent();

            this.si = si;

            this.browserPath = si.browserPath;

            this.opener = opener;

            TextBlock lblTitle = this.FindName("title") as TextBlock;
            lblTitle.Text = si.title;

            TextBlock lblDescription = this.FindName("description") as TextBlock;
            lblDescription.Text = si.description;

            TextBlock lblCommunityName = this.FindName("communityName") as TextBlock;
            lblCommunityName.Text = si.communityName;

            Image thumbnail = this.FindName("thumbnail") as Image;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // The Uri constructor needs an absolute URI string, so a null or relative si.thumbnail
            // throws here.
            bi.UriSource = new Uri(si.thumbnail);
            bi.EndInit();
            thumbnail.Source = bi;

            this.liveAddress = si.liveAddress;

            // Suffix for the MainWindow control names read below, e.g. a TWITTER alert reads
            // "cbx_sound_twitter" and "soundVolume_twitter".
            string typeName = "";
            if (si.type == ALERT_TYPE.NICONAMA)
            {
                typeName = "nico";
                this.Title = "番組開始のお知らせ";
            }
            if (si.type == ALERT_TYPE.TWICAS)
            {
                typeName = "tcas";
                this.Title = "番組開始のお知らせ";
                (this.FindName("thumbnail") as Image).Width = 219;
                // For TWICAS the description moves into the community-name slot and the
                // description slot is blanked.
                lblDescription.Text = "";
                lblCommunityName.Text = si.description;
            }
            if (si.type == ALERT_TYPE.YOUTUBE)
            {
                typeName = "youtube";
                this.Title = "番組開始のお知らせ";
                (this.FindName("thumbnail") as Image).Width = 200;
                (this.FindName("thumbnail") as Image).Height = 120;
            }
            if (si.type == ALERT_TYPE.TWITTER)
            {
                typeName = "twitter";
                this.Title = "ツイートのお知らせ";
                (this.FindName("thumbnail") as Image).Margin = new Thickness(10, 10, 0, 0);
                (this.FindName("description") as TextBlock).Margin = new Thickness(97, 10, 0, 0);
                this.Height = 140;
            }

            // Sound
            CheckBox cbxSound = opener.FindName("cbx_sound_" + typeName) as CheckBox;
            if (cbxSound.IsChecked.Value)
            {
                // Volume and loop mode are set before URL so playback starts with them; e.g. a
                // slider value of 57.8 truncates to 57.
                player.settings.volume = (int)Math.Truncate((opener.FindName("soundVolume_" + typeName) as Slider).Value);
                player.settings.setMode("loop", (opener.FindName("cbx_soundLoop_" + typeName) as CheckBox).IsChecked.Value);
                player.URL = (opener.FindName("soundPath_" + typeName) as TextBox).Text;
                player.controls.play();
            }

            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.Normal);
            // The arguments are hours, minutes, seconds, so a displayTime of 10 gives a 10-second
            // display.
            dispatcherTimer.Interval = new TimeSpan(0, 0, si.displayTime);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// DispatcherTimer ticks on the window's dispatcher, so Close is called here without
        /// Invoke.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Refreshes only the title, description and thumbnail; liveAddress, si and the type stay
        /// as they were, so a click still opens the original page.
        /// </summary>
        public void setStreamInfo(StreamInfo si)
        {
            TextBlock lblTitle = this.FindName("title") as TextBlock;
            lblTitle.Text = si.title;

            TextBlock lblDescription = this.FindName("description") as TextBlock;
            lblDescription.Text = si.description;

            Image thumbnail = this.FindName("thumbnail") as Image;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(si.thumbnail);
            bi.EndInit();
            thumbnail.Source = bi;
        }

        public void alert_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passing the non-null sender makes autoPageShow skip the delay, and showPage then
            // closes the window.
            this.autoPageShow(sender, null);
        }

        /// <summary>
        /// A null source means an automatic call rather than a click; only that case honours
        /// delayTime.
        /// </summary>
        public void autoPageShow(object source, ElapsedEventArgs e)
        {
            // 遅延時間が設定されている場合で、通知クリック起動ではない場合
            if (0 < si.delayTime && source == null)
            {
                // ページを出すの遅延用のタイマー
                t = new System.Timers.Timer(si.delayTime * 1000);

                // Show Pageイベントの登録
                t.Elapsed += showPage;

                // スタートする
                t.Enabled = true;
            }
            else
            {
                // No delay, or a click: the page opens at once, and e stays null for clicks.
                this.showPage(source, e);
            }
        }

        /// <summary>
        /// This may run on a thread-pool thread when raised by the delay timer, so UI work goes
        /// through a dispatcher.
        /// </summary>
        public void showPage(object source, ElapsedEventArgs e)
        {
            // 遅延タイマーを停止する
            if(t != null)
            {
                // Timers.Timer repeats by default; disabling it on the first Elapsed makes the
                // delayed open happen once.
                t.Enabled = false;
            }
            // Compares with null, so showPage must not be called before si is set by the
            // constructor.
            Alert.openPage(this.liveAddress, this.si.type, opener);

            // AutoFading起動ではない場合
            if (source != null && !(source is System.Timers.Timer))
            {
                // UIの更新はUIスレッドに行ってもらう
                this.Dispatcher.Invoke((Action)(() => {
                    this.Close();
                }));
            }
        }

        /// <summary>
        /// Builds the page URL for the type; e.g. YOUTUBE with "abc" gives the watch?v=abc page,
        /// NICONAMA prefixes "lv", and TWITTER inserts opener.twitterUserID. The URL stays null if
        /// the type matches none of the four.
        /// </summary>
        public static void openPage(string liveAddress,ALERT_TYPE type,MainWindow opener)
        {
            string address = null;
            if (!"test".Equals(liveAddress))
            {
                if (type == ALERT_TYPE.NICONAMA)
                {
                    address = "http://live.nicovideo.jp/watch/lv" + liveAddress;
                }
                if (type == ALERT_TYPE.TWICAS)
                {
                    address = "http://twitcasting.tv/" + liveAddress;
                }
                if (type == ALERT_TYPE.YOUTUBE)
                {
                    address = "https://www.youtube.com/watch?v=" + liveAddress;
                }
                if (type == ALERT_TYPE.TWITTER)
                {
                    address = "https://twitter.com/" + opener.twitterUserID + "/status/" + liveAddress;
                }
            }
            else
            {
                if (type == ALERT_TYPE.NICONAMA)
                {
                    address = "http://ch.nicovideo.jp/example_user";
                }
                if (type == ALERT_TYPE.TWICAS)
                {
                    address = "http://twitcasting.tv/example_user";
                }
                if (type == ALERT_TYPE.YOUTUBE)
                {
                    address = "https://www.youtube.com/channel/example_user";
                }
                if (type == ALERT_TYPE.TWITTER)
                {
                    address = "https://twitter.com/example_user";
                }
            }

            // Opener controls are read on its own UI thread, since callers may be on a timer
            // thread.
            opener.Dispatcher.Invoke((Action)(() => {

                // The custom browser is used only when its checkbox is checked and a path is
                // entered.
                if (opener.cbx_browser.IsChecked.Value
                            && !String.IsNullOrEmpty(opener.browserPath.Text))
                {
                    Process p = new Process();

                    ProcessStartInfo sInfo = new ProcessStartInfo(opener.browserPath.Text);
                    // Wraps the URL in quotes and turns inner quotes into %22 so it stays one
                    // argument; e.g. a"b becomes "a%22b".
                    sInfo.Arguments = address == null ? null : "\"" + address.Replace("\"", "%22") + "\"";

                    p.StartInfo = sInfo;
                    p.Start();
                }
                else
                {
                    // Hands the URL to Process.Start so the system's default handler opens it.
                    Process.Start(address);
                }

            }));

        }

        /// <summary>
        /// Stops the sound and the close timer when the window closes.
        /// </summary>
        private void alert_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            player.controls.stop();
            dispatcherTimer.Stop();
        }

        private void thumbnail_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
