/*
 * Runs a tray-resident alert app for live streams on Niconico, TwitCasting, YouTube and Twitter,
 * and holds its settings window. Each service feeds alerts through its own path: an event from
 * LiveNicoAPI, timer polls of the TwitCasting API and the YouTube channel page, and a CoreTweet
 * user stream. Every detection builds a StreamInfo and hands it to showAlert. showAlert stacks an
 * Alert window on screen, may open the page, logs the alert, and calls processStart to launch the
 * configured external programs. Settings move between the window's controls and settings.config
 * through saveSetting and loadSetting. Timers fire off the UI thread, so controls are always read
 * inside Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using System.Runtime.Serialization.Json;

using LiveNicoAPIAlert.LiveNicoAPIs;
using CyteRa;


using System.Reactive.Linq;
using CoreTweet;
using CoreTweet.Core;
using CoreTweet.Streaming;


namespace cyteRa {
	public partial class MainWindow : Window {
		public System.Windows.Forms.NotifyIcon NotifyIcon1 = new System.Windows.Forms.NotifyIcon();
		LiveNicoAPI liveNicoAPI = new LiveNicoAPI();
		/// <summary>
		/// Niconico user ids whose broadcasts raise an alert even when the community does not
		/// match; filled by loadSetting and seeded in the constructor.
		/// </summary>
		public List<string> niconamaUserIdList;

		public string twitcasUserID;
		/// <summary>
		/// The constructor and Button_Click replace this with a fresh timer whenever TwitCasting
		/// polling is switched on.
		/// </summary>
		Timer twitcasTimer = new Timer(5000);

		public string youtubeChannelID;
		Timer youtubeTimer = new Timer(15000);

		public string twitterUserID;
		Timer twitterTimer = new Timer(5000);

		private bool exitFlag = false;

		/// <summary>
		/// Alert windows now open; the count sets where the next one is stacked, and
		/// AlertClosingEvent removes entries.
		/// </summary>
		public List<Alert> wList = new List<Alert>();
		public AlertLog al;

		/// <summary>
		/// Id of the Niconico broadcast being followed; non-empty while it is live, and
		/// Youtube_LiveCheck reads it to hold back mirror alerts.
		/// </summary>
		public string nicoLiveAddress;
		public Timer nicoLiveCheckTimer;

        public ObservableCollection<OtherProcessInfo> opiList = new ObservableCollection<OtherProcessInfo>();

		/// <summary>
		/// Latches that stop repeat alerts while the same broadcast stays live; each is reset once
		/// the service reports it offline.
		/// </summary>
		private bool twitcasAlerted = false;
		private bool youtubeAlerted = false;
		/// <summary>
		/// Video id of the last YouTube alert, so a later detection of the same video is not shown
		/// again.
		/// </summary>
		private string notShowVideoId = "";


        private IEnumerable<StreamingMessage> stream;
        private Tokens tokens;
        private IDisposable disposable;

        private bool twitterChecking = false;

		/// <summary>
		/// One-shot delay timer for Niconico external programs; processStart disables it when it
		/// fires.
		/// </summary>
		private System.Timers.Timer t;

		/// <summary>
		/// StreamInfo of the most recently shown alert; processStart reads it when it runs, not
		/// when it was scheduled.
		/// </summary>
		private StreamInfo gsi;

		/// <summary>
		/// Set by changeStartupSetting each time it runs and used to build and remove the startup
		/// shortcut.
		/// </summary>
		private string aplTitle;
		private string exeFile;
		private string jsFile;
		private string lnkFile;


		/// <summary>
		/// Sets up the window and tray icon, loads settings, fills defaults, then starts each
		/// monitor whose checkbox is ticked.
		/// </summary>
		public MainWindow() {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            // Two or more processes with this name mean another copy is already running, so this
            // one shows a message and exits at once.
            Process thisProc = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcessesByName(thisProc.ProcessName);
            if (2 <= procs.Length){
				System.Windows.Forms.MessageBox.Show("既に起動しているCyteRaがあります。");
				NotifyIcon1.Visible = false;
				NotifyIcon1.Dispose();
				Close();
                Environment.Exit(0);
				return;
			}
			// Named controls exist only after InitializeComponent, so every FindName below depends
			// on this order.
			InitializeComponent();

			al = new AlertLog(this);
            // A missing settings file marks a first run: the window is shown so the user can
            // configure; otherwise the app starts hidden in the tray.
            string file = System.Windows.Forms.Application.StartupPath + "\\settings.config";
            if (!System.IO.File.Exists(file)) {
				this.Visibility = Visibility.Visible;
				this.Show();
				WindowState = WindowState.Normal;
			} else {
				this.Visibility = Visibility.Hidden;
			}

			// Loading must come before the defaults below, since it may replace the id fields with
			// saved values.
			loadSetting();


			// loadSetting assigns the deserialized list directly, so a file without the list
			// leaves this null.
			if (niconamaUserIdList == null) {
				niconamaUserIdList = new List<string>();
			}
			if(!niconamaUserIdList.Contains("10000000")) {
				niconamaUserIdList.Add("10000000");
			}
			if(String.IsNullOrEmpty(twitcasUserID)) {
				twitcasUserID = "example_streamer";
			}
			if(String.IsNullOrEmpty(youtubeChannelID)) {
				youtubeChannelID = "UC0000000000000000000000";
			}
			if (String.IsNullOrEmpty(twitterUserID)) {
				twitterUserID = "example_streamer";
			}


			DataGrid dg = (DataGrid)FindName("otherProcessGrid");
			dg.ItemsSource = this.opiList;
			

			((Label)FindName("displayTimeLabel")).Content = System.Math.Truncate(((Slider)FindName("displayTime")).Value) + "秒";
			((Label)FindName("soundVolumeLabel_nico")).Content = System.Math.Truncate(((Slider)FindName("soundVolume_nico")).Value).ToString();
			((Label)FindName("soundVolumeLabel_tcas")).Content = System.Math.Truncate(((Slider)FindName("soundVolume_tcas")).Value).ToString();
			((Label)FindName("soundVolumeLabel_youtube")).Content = System.Math.Truncate(((Slider)FindName("soundVolume_youtube")).Value).ToString();
			((Label)FindName("soundVolumeLabel_twitter")).Content = System.Math.Truncate(((Slider)FindName("soundVolume_twitter")).Value).ToString();
			((Label)FindName("delayTimeChLabel")).Content = System.Math.Truncate(((Slider)FindName("delayTimeCh")).Value) + "秒";
			((Label)FindName("delayTimeCoLabel")).Content = System.Math.Truncate(((Slider)FindName("delayTimeCo")).Value) + "秒";

			// The tray menu items are wired by index: 0 opens settings, 1 is a separator, 2 exits.
			NotifyIcon1 = new System.Windows.Forms.NotifyIcon();
			NotifyIcon1.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\img\\default.ico");
			NotifyIcon1.Visible = true;
			NotifyIcon1.Text = "CyteRa";
			System.Windows.Forms.ContextMenuStrip cm = new System.Windows.Forms.ContextMenuStrip();
			cm.Items.Add("設定");
			cm.Items.Add("-");
			cm.Items.Add("終了");
			cm.Items[0].Click += new EventHandler(MenuItemSettingClick);
			cm.Items[2].Click += new EventHandler(MenuItemExitClick);
			NotifyIcon1.ContextMenuStrip = cm;
			NotifyIcon1.Click += new EventHandler(NotifyIcon1_Click);

			// The handler is attached before Start so no broadcast event comes in without a
			// listener.
			liveNicoAPI.LiveStarted += new EventHandler<LiveEventArgs>(Niconico_LiveStarted);
			CheckBox cb1 = (CheckBox)FindName("cbx_niconama");
            if (cb1.IsChecked == true){
                Console.WriteLine("*** ENTERキーで終了できます．");
                liveNicoAPI.Start();
			}

			CheckBox cb2 = (CheckBox)FindName("cbx_twitcas");
			if (cb2.IsChecked == true) {
				twitcasTimer = new System.Timers.Timer(5000);
				twitcasTimer.Elapsed += new ElapsedEventHandler(Twitcas_LiveCheck);
				twitcasTimer.Enabled = true;
			}

			CheckBox cb_t = (CheckBox)FindName("cbx_twitter");
			if(cb_t.IsChecked == true) {
				Twitter_Check();
			}

			CheckBox cb3 = (CheckBox)FindName("cbx_youtube");
			if (cb3.IsChecked == true) {
				youtubeTimer = new System.Timers.Timer(15000);
				youtubeTimer.Elapsed += new ElapsedEventHandler(Youtube_LiveCheck);
				youtubeTimer.Enabled = true;
			}

            // Every 600000 ms (10 minutes) restartNicoLiveCheck stops and restarts the Niconico
            // listener.
            Timer timer = new Timer(600000);
			timer.Elapsed += new ElapsedEventHandler(restartNicoLiveCheck);
            timer.Enabled = true;

		}


        #region niconamaLiveTimer
        /// <summary>
        /// Handles each broadcast start from LiveNicoAPI and alerts only for the listed communities
        /// or users in niconamaUserIdList.
        /// </summary>
        private void Niconico_LiveStarted(object sender, LiveEventArgs e) {
			Console.WriteLine("lv" + e.liveAddress + " (" + e.liveCommunity + ", user/" + e.liveUser + ")");
			if ("ch0000000".Equals(e.liveCommunity) || "co0000000".Equals(e.liveCommunity) || niconamaUserIdList.Contains(e.liveUser)) {
				Console.WriteLine("★★★lv" + e.liveAddress + " (" + e.liveCommunity + ", user/" + e.liveUser + ")★★★");
				this.nicoLiveAddress = e.liveAddress;
				// Fetches the stream info XML for the broadcast; lv plus the numeric id forms the
				// broadcast id in the URL.
				XmlTextReader reader = new XmlTextReader("http://live.nicovideo.jp/api/getstreaminfo/lv" + e.liveAddress);
				// With no resolver, the reader fetches no DTDs or external entities named in the
				// response.
				reader.XmlResolver = null;
				string name = "";
				string title = "";
				string desc = "";
				string image = "";
				string commu = "";
				// The parser remembers the last element name and files each text node under it;
				// for name only the first value is kept, so later name elements do not overwrite
				// the community name.
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							// element start
							name = reader.Name;
							break;
						case XmlNodeType.Text:
							// text node
							if("title".Equals(name)){
								title = reader.Value;
							}
							if("description".Equals(name)){
								desc = reader.Value;
							}
							if("thumbnail".Equals(name)){
								image = reader.Value;
							}
							if("name".Equals(name) && commu == ""){
								commu = reader.Value;
							}
							break;
						case XmlNodeType.EndElement:
							// element end
							break;
					}
				}
				reader.Close();
				Console.WriteLine("");
				Console.WriteLine(title);
				Console.WriteLine(desc);
				Console.WriteLine(image);
				Console.WriteLine(commu);
				Console.WriteLine("");

                StreamInfo si = new StreamInfo();
                si.type = ALERT_TYPE.NICONAMA;
				si.title = title;
				si.description = desc;
				si.thumbnail = image;
				si.communityName = commu;
				si.liveAddress = e.liveAddress;

				// Slider and checkbox values are read on the UI thread; the lambda fills si before
				// showAlert runs.
				this.Dispatcher.Invoke(
					new Action((() => {
						// The delay slider is chosen by whether the community id contains ch:
						// ch12345 uses delayTimeCh, co12345 uses delayTimeCo.
						if(-1 < e.liveCommunity.IndexOf("ch")){
							si.delayTime = ((Slider)FindName("delayTimeCh")).Value;
						}else{
							si.delayTime = ((Slider)FindName("delayTimeCo")).Value;
						}
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);
						
				showAlert(si);

                // Starts 30-second polling that clears nicoLiveAddress once the broadcast ends; a
                // new timer is created for each alerted broadcast.
                nicoLiveCheckTimer = new Timer(30000);	
				nicoLiveCheckTimer.Elapsed += new ElapsedEventHandler(Niconico_LiveClosed);
                nicoLiveCheckTimer.Enabled = true;
			}
		}


        /// <summary>
        /// Polls the stream info of nicoLiveAddress and reads the request_id element text.
        /// </summary>
        private void Niconico_LiveClosed(object source, ElapsedEventArgs e){
			
			XmlTextReader reader = new XmlTextReader("http://live.nicovideo.jp/api/getstreaminfo/lv" + nicoLiveAddress);
			reader.XmlResolver = null;
			string name = "";
			string requestId = "";

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						Console.Write("<" + reader.Name);
						Console.WriteLine(">");
						name = reader.Name;
						break;
					case XmlNodeType.Text:
						Console.WriteLine(reader.Value);
						if("request_id".Equals(name)){
							requestId = reader.Value;
						}
						break;
					case XmlNodeType.EndElement:
						break;
				}
			}
			reader.Close();
			// No request_id in the response is taken to mean the broadcast is over, so the address
			// is cleared and polling stops.
			if(String.IsNullOrEmpty(requestId)) {
				this.nicoLiveAddress = null;
				nicoLiveCheckTimer.Enabled = false;
			}
		}

		#endregion niconamaLiveTimer

		#region twitcasLiveTimer
		/// <summary>
		/// Every 5 seconds, asks the TwitCasting live status API whether twitcasUserID is live and
		/// alerts once per live period.
		/// </summary>
		private void Twitcas_LiveCheck(object source, ElapsedEventArgs e){

			HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://api.twitcasting.tv/api/livestatus?type=json&user=" + this.twitcasUserID);
			req.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");
			HttpWebResponse res = (HttpWebResponse)req.GetResponse();

			Stream stream = res.GetResponseStream();
			// JSON keys map onto the ServiceResult properties by name.
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ServiceResult));
			ServiceResult sr;
			try {
				sr = (ServiceResult)serializer.ReadObject(stream);
			} finally {
				stream.Close();
				res.Close();
			}

			Console.WriteLine(sr.islive);
			// islive arrives as a string, so only the exact text true counts as live.
			if ("true".Equals(sr.islive)) {
				// twitcasAlerted is set after the first alert, so later polls during the same live
				// period do nothing.
				if (!twitcasAlerted) {
					req = (HttpWebRequest)WebRequest.Create("https://apiv2.twitcasting.tv/users/" + this.twitcasUserID + "/live/thumbnail?size=small&position=latest");
					req.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");
					res = (HttpWebResponse)req.GetResponse();

                    StreamInfo si = new StreamInfo();
                    si.type = ALERT_TYPE.TWICAS;
					si.title = sr.title;
					si.description = sr.subtitle;
					// The thumbnail URL is the final URI that answered the request, so any
					// redirect target is used instead of the request URL.
					si.thumbnail = res.ResponseUri.ToString();
					res.Close();
					si.liveAddress = this.twitcasUserID;

					this.Dispatcher.Invoke(
						new Action((() => {
							si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
							if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
								si.browserPath = ((TextBox)FindName("browserPath")).Text;
							}
						}))
					);

					showAlert(si);

					twitcasAlerted = true;
				}
			} else {
				// Any poll that is not live re-arms the alert for the next broadcast.
				twitcasAlerted = false;
			}

		}
		#endregion twitcasLiveTimer



		#region youtubeLiveTimer
		/// <summary>
		/// Downloads the YouTube channel page and treats a fixed Japanese live badge text in the
		/// HTML as the live signal.
		/// </summary>
		private void Youtube_LiveCheck(object source, ElapsedEventArgs e)
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(@"https://www.youtube.com/channel/" + this.youtubeChannelID);
			HttpWebResponse res = (HttpWebResponse)req.GetResponse();

			Stream s = res.GetResponseStream();
			StreamReader sr = new StreamReader(s);
			string html = sr.ReadToEnd();
			sr.Close();
			s.Close();
			res.Close();


			bool live = false;
			if(-1 < html.IndexOf(">ライブ配信中</span>")) {
				live = true;
				// While live, polling slows to 300000 ms (5 minutes); the check at the end
				// restores 15000 ms once the badge is gone.
				youtubeTimer.Interval = 300000;
			}

			// The non-short-circuit & evaluates both sides, but the result is the same as &&: only
			// the first poll of a live period alerts.
			if(!youtubeAlerted & live){
				youtubeAlerted = true;

				// Group 1 captures the title attribute and group 2 the watch video id from the
				// first link that matches this exact markup; with no match both groups are empty
				// strings.
				Regex regex = new Regex(@"\btitle=\""([^\""]+)\""  data-sessionlink=\""[!-~]+\"" href=\""\/watch\?v\=([^\""]+)\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				Match match = regex.Match(html);
				string videoId = match.Groups[2].Value;
				string image = @"https://i.ytimg.com/vi/" + videoId + "/mqdefault_live.jpg";

                StreamInfo si = new StreamInfo();
                si.type = ALERT_TYPE.YOUTUBE;
				si.title = match.Groups[1].Value;
				si.thumbnail = image;
				si.liveAddress = videoId;

				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);

				// The same video id as the last alert is not shown again, for example after the
				// badge briefly disappears and comes back.
				bool show = true;
				if(videoId.Equals(this.notShowVideoId)){
					show = false;
				}
				// With the mirror option on, a YouTube alert is hidden while a Niconico broadcast
				// is still being followed.
				this.Dispatcher.Invoke(
					new Action((() => {
						if(((CheckBox)FindName("cbx_mirrorNotAlert")).IsChecked == true
							 && !String.IsNullOrEmpty(this.nicoLiveAddress)){
							show = false;
						}
					}))
				);
				if(show){
					showAlert(si);
				}
				// Recorded even when the alert was hidden, so that video stays suppressed.
				this.notShowVideoId = videoId;
			}

			// Resets the latch and the poll interval once the page no longer shows the badge.
			if(!live){
				youtubeAlerted = false;
				youtubeTimer.Interval = 15000;
			}

		}
		#endregion youtubeLiveTimer

		#region twitterLiveTimer
		/// <summary>
		/// Opens the Twitter user stream and routes each status message to Twitter_StatusReceived.
		/// </summary>
		private void Twitter_Check() {
			try {
			// Tokens are created once and reused on every later call.
			if (tokens == null) {
				tokens = Tokens.Create(
					"YOUR_CONSUMER_KEY",
					"YOUR_CONSUMER_SECRET",
					"YOUR_ACCESS_TOKEN",
					"YOUR_ACCESS_TOKEN_SECRET"
				);
			}

                // Disposing the earlier connection first keeps only one stream active when this is
                // called again from Button_Click.
                if (disposable != null) {
                    disposable.Dispose();
                }

                // Publish makes a connectable sequence so the subscription is attached before
                // Connect starts the stream; the returned handle is what later calls dispose.
                var connectable = tokens.Streaming.UserAsObservable().Publish();
                connectable.OfType<StatusMessage>().Subscribe(x => Twitter_StatusReceived(x));


                disposable = connectable.Connect();
            } catch (Exception ex) {
				// Any failure while connecting is written to the console and the stream is left
				// off.
				System.Console.WriteLine(ex.ToString());
				twitterChecking = false;
				return;
			}

		}
		#endregion twitterLiveTimer


		/// <summary>
		/// Shows an alert window for si, places it, may open the page, schedules external programs
		/// and logs it; it runs entirely inside Dispatcher.Invoke.
		/// </summary>
		private void showAlert(StreamInfo si){

            Console.WriteLine(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width);
            Console.WriteLine(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
			this.Dispatcher.Invoke(
				
				new Action((() => {
					Alert alert = new Alert(this, si);
					alert.Closing += new CancelEventHandler(AlertClosingEvent);
					wList.Add(alert);

					// Alerts stack 210 px apart by how many are open: top-left with three alerts
					// puts the third at Top 10 + 2*210 = 430.
					ComboBox cb = (ComboBox)FindName("alertPosition");
					if(cb.SelectedIndex == 0) {
						alert.Left = 10;
						alert.Top = 10 + ((wList.Count - 1) * 210);
					}
					if(1 == cb.SelectedIndex) {
						// Right positions sit 340 px in from the primary screen's right edge: on a
						// 1920 px wide screen, Left is 1580.
						alert.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - 340;
						alert.Top = 10 + ((wList.Count - 1) * 210);
					}
					if(2 == cb.SelectedIndex) {
						alert.Left = 10;
						// Bottom positions grow upward: on a 1080 px tall screen, the first alert
						// has Top 830 and the second 620.
						alert.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 250 - ((wList.Count - 1) * 210);
					}
					if(3 == cb.SelectedIndex) {
						alert.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - 340;
						alert.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 250 - ((wList.Count - 1) * 210);
					}
						
					alert.Show();
					alert.Activate();

					CheckBox cbNico = (CheckBox)FindName("cbx_showAuto_nico");
					CheckBox cbTcas = (CheckBox)FindName("cbx_showAuto_tcas");
					CheckBox cbYt = (CheckBox)FindName("cbx_showAuto_youtube");
					CheckBox cbTw = (CheckBox)FindName("cbx_showAuto_twitter");
					// Each service has its own auto-open checkbox; only the one matching si.type
					// counts.
					if((ALERT_TYPE.NICONAMA.Equals(si.type) && cbNico.IsChecked == true)
						|| ALERT_TYPE.TWICAS.Equals(si.type) && cbTcas.IsChecked == true
						|| ALERT_TYPE.YOUTUBE.Equals(si.type) && cbYt.IsChecked == true
						|| ALERT_TYPE.TWITTER.Equals(si.type) && cbTw.IsChecked == true){
						// Test alerts never open the page automatically.
						if(!si.test){
							alert.autoPageShow(null, null);
						}
					}

					// Stored before processStart, which reads it from this field rather than from
					// a parameter.
					this.gsi = si;
					// Only Niconico alerts honor the delay, through the timer t; every other case
					// starts the external programs at once.
					if(0 < si.delayTime) {
						if(ALERT_TYPE.NICONAMA.Equals(si.type)){
							t = new System.Timers.Timer(si.delayTime * 1000);
							t.Elapsed += new ElapsedEventHandler(processStart);
							t.Enabled = true;
						}else{
							processStart(null, null);
						}
					} else {
						processStart(null, null);
					}

					// Test alerts are kept out of the AlertLog.
					if(!si.test) {
						al.addLog(si);
					}

				}))
			);
		}

		/// <summary>
		/// Starts the external programs configured for the service of gsi, passing the live id in
		/// their arguments.
		/// </summary>
		private void processStart(object source, ElapsedEventArgs e){
			// Disabling the delay timer makes the delayed start run only once.
			if(this.t != null){
				this.t.Enabled = false;
			}

			this.Dispatcher.Invoke(
				new Action((() => {
					CheckBox cb = (CheckBox)FindName("cbx_otherProcess");
					if(cb.IsChecked == true) {

						foreach(OtherProcessInfo o in opiList) {
							// o.type selects the service: 0 Niconico, 1 TwitCasting, 2 YouTube, 3
							// Twitter; rows for other services are skipped.
							if(ALERT_TYPE.NICONAMA.Equals(this.gsi.type) && o.type != 0){
								continue;
							}
							if(ALERT_TYPE.TWICAS.Equals(this.gsi.type) && 1 != o.type){
								continue;
							}
							if(ALERT_TYPE.YOUTUBE.Equals(this.gsi.type) && 2 != o.type){
								continue;
							}
							if(ALERT_TYPE.TWITTER.Equals(this.gsi.type) && 3 != o.type){
								continue;
							}

							if(!String.IsNullOrEmpty(o.path)) {
								// The {liveId} placeholder in the stored parameters becomes the
								// quoted live address; test alerts pass test here as well.
								string param = o.param.Replace("{liveId}", quoteArgument(this.gsi.liveAddress));
								System.Diagnostics.Process proc = new System.Diagnostics.Process();
								System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(o.path);
								startInfo.Arguments = param;
				
								try {
									proc.StartInfo = startInfo;
									proc.Start();
								}catch(Exception ex){
									// A launch failure is shown to the user and appended with a
									// timestamp to errLog.txt next to the executable; the loop
									// continues with the next entry.
									System.Windows.Forms.MessageBox.Show("外部実行ファイルの起動でエラーが発生しました。\n\n対象：" + o.typeText + "\n実行ファイル：" + o.path + "\n引数：" + param + "\n\n詳細はerrLog.txtをご確認ください。", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
									String now = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
									String errMsg = now + "\n対象：" + o.typeText + "\n実行ファイル：" + o.path + "\n引数：" + param + "\n" + ex.ToString() + Environment.NewLine;
									System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\errLog.txt", errMsg);
								}
							}

						}


					}
			}))
			);


		}

		/// <summary>
		/// Quotes one command-line argument so a program parsing its command line by the usual
		/// Windows rules gets back the same string.
		/// </summary>
		private static string quoteArgument(string value){
			// Empty values and values without spaces, tabs, line breaks or quotes are returned
			// unchanged: abc stays abc.
			if(String.IsNullOrEmpty(value) || value.IndexOfAny(new char[] { ' ', '\t', '\n', '\v', '\r', '"' }) < 0){
				return value;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append('"');
			// Each run of backslashes is counted first, because its output depends on what follows
			// it.
			for(int i = 0; i < value.Length; i++){
				int backslashes = 0;
				while(i < value.Length && value[i] == '\\'){
					backslashes++;
					i++;
				}
				// Backslashes at the end are doubled so they do not escape the closing quote: the
				// text C:\a b\ becomes "C:\a b\\".
				if(i == value.Length){
					sb.Append('\\', backslashes * 2);
				}else if(value[i] == '"'){
					sb.Append('\\', backslashes * 2 + 1);
					sb.Append('"');
				}else{
					// Backslashes before any other character are copied unchanged.
					sb.Append('\\', backslashes);
					sb.Append(value[i]);
				}
			}
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// Removes the closing alert from wList, along with any other entry that has the same
		/// liveAddress.
		/// </summary>
		private void AlertClosingEvent(object sender, EventArgs e){
			Console.WriteLine(sender);
			// Walking backwards keeps indexes valid as entries are removed.
			for(int i = wList.Count - 1; 0 <= i; i--) {
				Alert p = wList[i];
				if(((Alert)sender).liveAddress.Equals(p.liveAddress)){
					wList.Remove(p);
				}
			}
		}

		private void NotifyIcon1_Click(object sender, System.EventArgs e){
			// e is cast to MouseEventArgs; only a left click opens the alert log window.
			if(System.Windows.Forms.MouseButtons.Left.Equals(((System.Windows.Forms.MouseEventArgs)e).Button)) {
				al.Show();
				al.Activate();
			}
		}

		/// <summary>
		/// Closing only hides the window to the tray; the close goes through only after the exit
		/// menu has set exitFlag.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e){
			if(!exitFlag) {
				e.Cancel = true;
			}
			this.Hide();
		}

		private void MenuItemSettingClick(object sender, System.EventArgs e){
			this.Show();
			this.WindowState = WindowState.Normal;
		}

		/// <summary>
		/// Exits the app: stops the monitors, removes the tray icon and shuts down the application.
		/// </summary>
		private void MenuItemExitClick(object sender, System.EventArgs e){
            // Must be set before Close, or Window_Closing would cancel it.
            exitFlag = true;
			this.Close();
			NotifyIcon1.Dispose();
            try {
				liveNicoAPI.Stop();
			}catch(Exception ex){
			}
			if(disposable != null){
				disposable.Dispose();
			}

			al = null;
            wList.Clear();
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Runs every 10 minutes: stops the Niconico listener and starts it again if its checkbox
		/// is still ticked.
		/// </summary>
		private void restartNicoLiveCheck(object source, ElapsedEventArgs e){
            try {
				liveNicoAPI.Stop();
			}catch(Exception ex){
			}

			this.Dispatcher.Invoke(
				new Action((() => {
					CheckBox cb = (CheckBox)FindName("cbx_niconama");
					if(cb.IsChecked == true){
						Console.WriteLine("*** ENTERキーで終了できます．");
						liveNicoAPI.Start();
					}
				}))
			);

		}


		/// <summary>
		/// Save button: restarts or stops each monitor to match its checkbox, updates the startup
		/// shortcut, writes settings and hides the window.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e) {
			CheckBox cb1 = (CheckBox)FindName("cbx_niconama");
			if(cb1.IsChecked == true) {
				Console.WriteLine("*** ENTERキーで終了できます．");
				liveNicoAPI.Start();
			}else{
				try {
					liveNicoAPI.Stop();
				}catch(Exception ex){
				}
			}

			// The old timer is disabled before it is replaced, so the previous polling stops; a
			// fresh timer restarts the 5-second cycle.
			CheckBox cb2 = (CheckBox)FindName("cbx_twitcas");
			if(cb2.IsChecked == true) {
				twitcasTimer.Enabled = false;
				twitcasTimer = new System.Timers.Timer(5000);
				twitcasTimer.Elapsed += new ElapsedEventHandler(Twitcas_LiveCheck);
				twitcasTimer.Enabled = true;
			}else{
				twitcasTimer.Enabled = false;
			}

			CheckBox cb3 = (CheckBox)FindName("cbx_youtube");
			if(cb3.IsChecked == true) {
				youtubeTimer.Enabled = false;
				youtubeTimer = new System.Timers.Timer(15000);
				youtubeTimer.Elapsed += new ElapsedEventHandler(Youtube_LiveCheck);
				youtubeTimer.Enabled = true;
			}else{
				youtubeTimer.Enabled = false;
			}

			// Ticking Twitter reconnects the stream, since Twitter_Check disposes the old
			// connection; unticking only disposes it.
			CheckBox cb_t = (CheckBox)FindName("cbx_twitter");
			if(cb_t.IsChecked == true) {
				Twitter_Check();
			}else{
				if(disposable != null){
					disposable.Dispose();
				}
			}


			// Must run before saveSetting so the shortcut matches the checkbox being saved.
			changeStartupSetting(null, null);

			saveSetting();
			Hide();
		}

		/// <summary>
		/// Cancel button: hides the window and reloads the saved settings, so unsaved edits to the
		/// controls are thrown away.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e) {
			Hide();
			loadSetting();
			// loadSetting may replace opiList with a new collection, so the grid is bound again.
			DataGrid dg = (DataGrid)FindName("otherProcessGrid");
			dg.ItemsSource = this.opiList;
		}

		/// <summary>
		/// The label check lets this handler run before the label has been created, when FindName
		/// returns null.
		/// </summary>
		private void displayTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			if(this.FindName("displayTimeLabel") != null){
				((Label)FindName("displayTimeLabel")).Content = System.Math.Truncate(((Slider)FindName("displayTime")).Value) + "秒";
			}
		}

		/// <summary>
		/// Copies every control value and the id fields into a Settings object and writes it as XML
		/// to settings.config beside the executable.
		/// </summary>
		private void saveSetting(){

			Settings s = new Settings();

			s.alertPosition = ((ComboBox)FindName("alertPosition")).SelectedIndex;
			s.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
			s.niconama = ((CheckBox)FindName("cbx_niconama")).IsChecked == true;
			s.twitcas = ((CheckBox)FindName("cbx_twitcas")).IsChecked == true;
			s.youtube = ((CheckBox)FindName("cbx_youtube")).IsChecked == true;
			s.twitter = ((CheckBox)FindName("cbx_twitter")).IsChecked == true;
			s.showAutoNico = ((CheckBox)FindName("cbx_showAuto_nico")).IsChecked == true;
			s.delayTimeCh = ((Slider)FindName("delayTimeCh")).Value;
			s.delayTimeCo = ((Slider)FindName("delayTimeCo")).Value;
			s.showAutoTcas = ((CheckBox)FindName("cbx_showAuto_tcas")).IsChecked == true;
			s.showAutoYoutube = ((CheckBox)FindName("cbx_showAuto_youtube")).IsChecked == true;
			s.showAutoTwitter = ((CheckBox)FindName("cbx_showAuto_twitter")).IsChecked == true;
			s.soundNico = ((CheckBox)FindName("cbx_sound_nico")).IsChecked == true;
			s.soundVolumeNico = ((Slider)FindName("soundVolume_nico")).Value;
			s.soundPathNico = ((TextBox)FindName("soundPath_nico")).Text;
			s.soundLoopNico = ((CheckBox)FindName("cbx_soundLoop_nico")).IsChecked == true;
			s.soundTwicas = ((CheckBox)FindName("cbx_sound_tcas")).IsChecked == true;
			s.soundVolumeTwicas = ((Slider)FindName("soundVolume_tcas")).Value;
			s.soundPathTwicas = ((TextBox)FindName("soundPath_tcas")).Text;
			s.soundLoopTwicas = ((CheckBox)FindName("cbx_soundLoop_tcas")).IsChecked == true;
			s.soundYoutube = ((CheckBox)FindName("cbx_sound_youtube")).IsChecked == true;
			s.soundVolumeYoutube = ((Slider)FindName("soundVolume_youtube")).Value;
			s.soundPathYoutube = ((TextBox)FindName("soundPath_youtube")).Text;
			s.soundLoopYoutube = ((CheckBox)FindName("cbx_soundLoop_youtube")).IsChecked == true;
			s.soundTwitter = ((CheckBox)FindName("cbx_sound_twitter")).IsChecked == true;
			s.soundVolumeTwitter = ((Slider)FindName("soundVolume_twitter")).Value;
			s.soundPathTwitter = ((TextBox)FindName("soundPath_twitter")).Text;
			s.soundLoopTwitter = ((CheckBox)FindName("cbx_soundLoop_twitter")).IsChecked == true;
			s.otherBrowser = ((CheckBox)FindName("cbx_browser")).IsChecked == true;
			s.otherBrowserPath = ((TextBox)FindName("browserPath")).Text;
			s.otherProcess = ((CheckBox)FindName("cbx_otherProcess")).IsChecked == true;
			s.startup = ((CheckBox)FindName("cbx_startup")).IsChecked == true;
			s.mirrorNotAlert = ((CheckBox)FindName("cbx_mirrorNotAlert")).IsChecked == true;
			s.notShowNicorepo = ((CheckBox)FindName("cbx_notShowNicorepo")).IsChecked == true;
			s.notShowGoogle = ((CheckBox)FindName("cbx_notShowGoogle")).IsChecked == true;
			s.notShowRegex = ((CheckBox)FindName("cbx_notShowRegex")).IsChecked == true;
			s.notShowRegexText = ((TextBox)FindName("txt_notShowRegex")).Text;
			// The live collections are stored as they are, so the file holds exactly what the grid
			// and id list contain at save time.
			s.otherProcessList = this.opiList;
			s.niconamaUserIdList = this.niconamaUserIdList;
			s.twitcasUserID = this.twitcasUserID;
			s.youtubeChannelID = this.youtubeChannelID;
			s.twitterUserID = this.twitterUserID;

            //設定をシリアル化
            string file = System.Windows.Forms.Application.StartupPath + "\\settings.config";
            XmlSerializer xs = new XmlSerializer(typeof(Settings));
            // The file is overwritten in UTF-8 without a byte order mark, matching the encoding
            // loadSetting reads with.
            StreamWriter sw = new StreamWriter(file, false, new System.Text.UTF8Encoding(false));
            xs.Serialize(sw, s);
            sw.Close();

		}

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        private void loadSetting(){
			// With no settings file, the controls keep their values from the window markup and
			// only the defaults below apply.
			Settings s = new Settings();

            string file = System.Windows.Forms.Application.StartupPath + "\\settings.config";
            if(System.IO.File.Exists(file)){
                //シリアル化された設定を読み込む
                XmlSerializer xs = new XmlSerializer(typeof(Settings));
                StreamReader sr = new StreamReader(file, new System.Text.UTF8Encoding(false));
                s = (Settings)xs.Deserialize(sr);
                sr.Close();
				((ComboBox)FindName("alertPosition")).SelectedIndex = s.alertPosition;
				((Slider)FindName("displayTime")).Value = s.displayTime;
				((CheckBox)FindName("cbx_niconama")).IsChecked = s.niconama;
				((CheckBox)FindName("cbx_twitcas")).IsChecked = s.twitcas;
				((CheckBox)FindName("cbx_youtube")).IsChecked = s.youtube;
				((CheckBox)FindName("cbx_twitter")).IsChecked = s.twitter;
				((CheckBox)FindName("cbx_showAuto_nico")).IsChecked = s.showAutoNico;
				((Slider)FindName("delayTimeCh")).Value = s.delayTimeCh;
				((Slider)FindName("delayTimeCo")).Value = s.delayTimeCo;
				((CheckBox)FindName("cbx_showAuto_tcas")).IsChecked = s.showAutoTcas;
				((CheckBox)FindName("cbx_showAuto_youtube")).IsChecked = s.showAutoYoutube;
				((CheckBox)FindName("cbx_showAuto_twitter")).IsChecked = s.showAutoTwitter;
				((CheckBox)FindName("cbx_sound_nico")).IsChecked = s.soundNico;
				((Slider)FindName("soundVolume_nico")).Value = s.soundVolumeNico;
				((TextBox)FindName("soundPath_nico")).Text = s.soundPathNico;
				((CheckBox)FindName("cbx_soundLoop_nico")).IsChecked = s.soundLoopNico;
				((CheckBox)FindName("cbx_sound_tcas")).IsChecked = s.soundTwicas;
				((Slider)FindName("soundVolume_tcas")).Value = s.soundVolumeTwicas;
				((TextBox)FindName("soundPath_tcas")).Text = s.soundPathTwicas;
				((CheckBox)FindName("cbx_soundLoop_tcas")).IsChecked = s.soundLoopTwicas;
				((CheckBox)FindName("cbx_sound_youtube")).IsChecked = s.soundYoutube;
				((Slider)FindName("soundVolume_youtube")).Value = s.soundVolumeYoutube;
				((TextBox)FindName("soundPath_youtube")).Text = s.soundPathYoutube;
				((CheckBox)FindName("cbx_soundLoop_youtube")).IsChecked = s.soundLoopYoutube;
				((CheckBox)FindName("cbx_sound_twitter")).IsChecked = s.soundTwitter;
				((Slider)FindName("soundVolume_twitter")).Value = s.soundVolumeTwitter;
				((TextBox)FindName("soundPath_twitter")).Text = s.soundPathTwitter;
				((CheckBox)FindName("cbx_soundLoop_twitter")).IsChecked = s.soundLoopTwitter;
				((CheckBox)FindName("cbx_browser")).IsChecked = s.otherBrowser;
				((TextBox)FindName("browserPath")).Text = s.otherBrowserPath;
				((CheckBox)FindName("cbx_otherProcess")).IsChecked = s.otherProcess;
				((CheckBox)FindName("cbx_startup")).IsChecked = s.startup;
				((CheckBox)FindName("cbx_mirrorNotAlert")).IsChecked = s.mirrorNotAlert;
				((CheckBox)FindName("cbx_notShowNicorepo")).IsChecked = s.notShowNicorepo;
				((CheckBox)FindName("cbx_notShowGoogle")).IsChecked = s.notShowGoogle;
				((CheckBox)FindName("cbx_notShowRegex")).IsChecked = s.notShowRegex;
				((TextBox)FindName("txt_notShowRegex")).Text = s.notShowRegexText;
 				// The collections and ids are taken from the file as read; if the file lacks them
 				// they may be null.
 				opiList = s.otherProcessList;
				niconamaUserIdList = s.niconamaUserIdList;
				twitcasUserID = s.twitcasUserID;
				youtubeChannelID = s.youtubeChannelID;
				twitterUserID = s.twitterUserID;
           }

			// Empty sound paths fall back to sound\default.wav under the executable's folder.
			if(String.IsNullOrEmpty(((TextBox)FindName("soundPath_nico")).Text)) {
				((TextBox)FindName("soundPath_nico")).Text = System.Windows.Forms.Application.StartupPath + "\\sound\\default.wav";
			}
			if(String.IsNullOrEmpty(((TextBox)FindName("soundPath_tcas")).Text)) {
				((TextBox)FindName("soundPath_tcas")).Text = System.Windows.Forms.Application.StartupPath + "\\sound\\default.wav";
			}
			if(String.IsNullOrEmpty(((TextBox)FindName("soundPath_youtube")).Text)) {
				((TextBox)FindName("soundPath_youtube")).Text = System.Windows.Forms.Application.StartupPath + "\\sound\\default.wav";
			}
			if(String.IsNullOrEmpty(((TextBox)FindName("soundPath_twitter")).Text)) {
				((TextBox)FindName("soundPath_twitter")).Text = System.Windows.Forms.Application.StartupPath + "\\sound\\default.wav";
			}

			// The click handlers are called with null arguments only to enable or disable the
			// dependent controls to match the loaded checkbox states.
			cbx_sound_Clicked_nico(null, null);
			cbx_sound_Clicked_tcas(null, null);
			cbx_sound_Clicked_youtube(null, null);
			cbx_sound_Clicked_twitter(null, null);
			cbx_browser_Click(null, null);
			cbx_otherProcess_Click(null, null);
			cbx_notShowRegex_Click(null, null);


        }


        private void Button_Click_2_nico(object sender, RoutedEventArgs e){
			selectSound(sender, e, "nico");
        }

        private void Button_Click_2_tcas(object sender, RoutedEventArgs e){
			selectSound(sender, e, "tcas");
        }

        private void Button_Click_2_youtube(object sender, RoutedEventArgs e){
			selectSound(sender, e, "youtube");
        }


        private void Button_Click_2_twitter(object sender, RoutedEventArgs e){
			selectSound(sender, e, "twitter");
        }

        /// <summary>
        /// type is the suffix of the control names, so it must match the control names in the
        /// window markup, for example soundPath_nico.
        /// </summary>
        private void selectSound(object sender, RoutedEventArgs e, String type){
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
			ofd.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            ofd.Title = "開くファイルを選択してください";
            ofd.RestoreDirectory = true;

            if(ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK){
				((TextBox)FindName("soundPath_" + type)).Text = ofd.FileName;
			}
        }

        private void Button_Click_3_nico(object sender, RoutedEventArgs e){
			soundDefault(sender, e, "nico");
		}

        private void Button_Click_3_tcas(object sender, RoutedEventArgs e){
			soundDefault(sender, e, "tcas");
		}

        private void Button_Click_3_youtube(object sender, RoutedEventArgs e){
			soundDefault(sender, e, "youtube");
		}

        private void Button_Click_3_twitter(object sender, RoutedEventArgs e){
			soundDefault(sender, e, "twitter");
		}

        /// <summary>
        /// Resets the sound path for type to sound\default.wav under the executable's folder.
        /// </summary>
        private void soundDefault(object sender, RoutedEventArgs e, String type){
			((TextBox)FindName("soundPath_" + type)).Text = System.Windows.Forms.Application.StartupPath + "\\sound\\default.wav";
		}

		/// <summary>
		/// Test button: closes every open alert, then shows a sample alert for the service picked
		/// in testType.
		/// </summary>
		private void Button_Click_4(object sender, RoutedEventArgs e){
			// Closing an alert raises its Closing event, which removes it from wList, so the loop
			// runs backwards.
			for(int i = wList.Count - 1; 0 <= i; i--) {
				Alert p = wList[i];
				p.Close();
			}

			ComboBox cb = (ComboBox)FindName("testType");
			if(cb.SelectedIndex == 0){
				StreamInfo si = new StreamInfo();
				si.type = ALERT_TYPE.NICONAMA;
				si.title = "番組タイトルがここに表示されます";
				si.description = "番組説明文がここに表示されます";
				si.thumbnail = System.Windows.Forms.Application.StartupPath + "\\img\\test.jpg";
				si.communityName = "コミュニティ名がここに表示されます";
				si.liveAddress = "test";
				// test keeps the sample out of the log and off auto-open, but showAlert still
				// calls processStart for it.
				si.test = true;
				// Only the Niconico sample carries a delay, taken from the ch slider, so it
				// exercises the delayed start.
				si.delayTime = ((Slider)FindName("delayTimeCh")).Value;

				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);

				showAlert(si);
			}

			if(1 == cb.SelectedIndex){
				StreamInfo si = new StreamInfo();
				si.type = ALERT_TYPE.TWICAS;
				si.title = "番組タイトルがここに表示されます";
				si.description = "番組サブタイトルがここに表示されます";
				si.thumbnail = System.Windows.Forms.Application.StartupPath + "\\img\\test.jpg";
				si.communityName = "";
				si.liveAddress = "test";
				si.test = true;

				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);

				showAlert(si);
			}

			if(2 == cb.SelectedIndex) {
				StreamInfo si = new StreamInfo();
				si.type = ALERT_TYPE.YOUTUBE;
				si.title = "番組タイトルがここに表示されます";
				si.description = "";
				si.thumbnail = System.Windows.Forms.Application.StartupPath + "\\img\\test.jpg";
				si.communityName = "";
				si.liveAddress = "test";
				si.test = true;

				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);

				showAlert(si);
			}

			if(3 == cb.SelectedIndex) {
				StreamInfo si = new StreamInfo();
				si.type = ALERT_TYPE.TWITTER;
				si.title = "";
				si.description = "ツイートがここに表示されます";
				si.thumbnail = System.Windows.Forms.Application.StartupPath + "\\img\\test.jpg";
				si.communityName = "";
				si.liveAddress = "test";
				si.test = true;

				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
					}))
				);

				showAlert(si);
			}
		}

        private void cbx_sound_Clicked_nico(object sender, RoutedEventArgs e){
			cbx_sound_Clicked(sender, e, "nico");
		}

        private void cbx_sound_Clicked_tcas(object sender, RoutedEventArgs e){
			cbx_sound_Clicked(sender, e, "tcas");
		}

        private void cbx_sound_Clicked_youtube(object sender, RoutedEventArgs e){
			cbx_sound_Clicked(sender, e, "youtube");
		}

        private void cbx_sound_Clicked_twitter(object sender, RoutedEventArgs e){
			cbx_sound_Clicked(sender, e, "twitter");
		}

        /// <summary>
        /// Enables or disables the path box, both buttons, the volume slider and the loop checkbox
        /// for type, all together with its sound checkbox.
        /// </summary>
        private void cbx_sound_Clicked(object sender, RoutedEventArgs e, String type){
			CheckBox cb = (CheckBox)FindName("cbx_sound_" + type);
			TextBox tb = (TextBox)FindName("soundPath_" + type);
			Button bt1 = (Button)FindName("btn_soundSelect_" + type);
			Button bt2 = (Button)FindName("btn_soundDefault_" + type);
			Slider sb = (Slider)FindName("soundVolume_" + type);
			CheckBox cbLoop = (CheckBox)FindName("cbx_soundLoop_" + type);
			if(cb.IsChecked == true){
				tb.IsEnabled = true;
				bt1.IsEnabled = true;
				bt2.IsEnabled = true;
				sb.IsEnabled = true;
				cbLoop.IsEnabled = true;
			}else{
				tb.IsEnabled = false;
				bt1.IsEnabled = false;
				bt2.IsEnabled = false;
				sb.IsEnabled = false;
				cbLoop.IsEnabled = false;
			}
		}


		/// <summary>
		/// Enables the browser path box and picker only while the custom browser checkbox is
		/// ticked.
		/// </summary>
		private void cbx_browser_Click(object sender, RoutedEventArgs e){
			CheckBox cb = (CheckBox)FindName("cbx_browser");
			TextBox tb = (TextBox)FindName("browserPath");
			Button bt1 = (Button)FindName("btn_browserSelect");
			if(cb.IsChecked == true){
				tb.IsEnabled = true;
				bt1.IsEnabled = true;
			}else{
				tb.IsEnabled = false;
				bt1.IsEnabled = false;
			}
		}

		/// <summary>
		/// Lets the user pick a browser executable; the filter lists only .exe files, and the path
		/// box changes only when OK is pressed.
		/// </summary>
		private void btn_browserSelect_Click(object sender, RoutedEventArgs e){
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
			ofd.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            ofd.Filter = "ブラウザ実行ファイル(*.exe)|*.exe";
			ofd.Title = "ブラウザの実行ファイルを選択してください";
            ofd.RestoreDirectory = true;

            if(ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK){
				((TextBox)FindName("browserPath")).Text = ofd.FileName;
			}
		}

		/// <summary>
		/// The external program grid and its add and delete buttons are usable only while the
		/// external program option is ticked.
		/// </summary>
		private void cbx_otherProcess_Click(object sender, RoutedEventArgs e){
			CheckBox cb = (CheckBox)FindName("cbx_otherProcess");
			DataGrid dg = (DataGrid)FindName("otherProcessGrid");
			Button btn_add = (Button)FindName("btn_otherProcessAdd");
			Button btn_dele = (Button)FindName("btn_otherProcessDelete");
			if(cb.IsChecked == true){
				dg.IsEnabled = true;
				btn_add.IsEnabled = true;
				btn_dele.IsEnabled = true;
			}else{
				dg.IsEnabled = false;
				btn_add.IsEnabled = false;
				btn_dele.IsEnabled = false;
			}
		}

        /// <summary>
        /// Public so another window can add a row; the grid is bound again to the current opiList.
        /// </summary>
        public void addOtherProcessInfo(OtherProcessInfo osi){
            opiList.Add(osi);

			DataGrid dg = (DataGrid)FindName("otherProcessGrid");
			dg.ItemsSource = this.opiList;
        }

		/// <summary>
		/// Opens the add dialog modally with this window as its owner reference.
		/// </summary>
		private void btn_otherProcessAdd_Click(object sender, RoutedEventArgs e){
			AddOtherProcess p = new AddOtherProcess(this);
			p.ShowDialog();
			p.Activate();
		}

		/// <summary>
		/// Removes every row whose select flag is set, walking backwards so indexes stay valid.
		/// </summary>
		private void btn_otherProcessDelete_Click(object sender, RoutedEventArgs e){
			for(int i = opiList.Count - 1; 0 <= i; i--) {
				OtherProcessInfo o = opiList[i];
				if(o.select){
					opiList.Remove(o);
				}
			}
		}

		private void soundVolume_ValueChanged_nico(object sender, RoutedPropertyChangedEventArgs<double> e) {
			soundVolume_ValueChanged(sender, e, "nico");
		}
		private void soundVolume_ValueChanged_youtube(object sender, RoutedPropertyChangedEventArgs<double> e) {
			soundVolume_ValueChanged(sender, e, "youtube");
		}
		private void soundVolume_ValueChanged_tcas(object sender, RoutedPropertyChangedEventArgs<double> e) {
			soundVolume_ValueChanged(sender, e, "tcas");
		}
		private void soundVolume_ValueChanged_twitter(object sender, RoutedPropertyChangedEventArgs<double> e) {
			soundVolume_ValueChanged(sender, e, "twitter");
		}

		/// <summary>
		/// Shows the slider value truncated to a whole number, for example 72.8 as 72; it skips the
		/// update if the label is not found.
		/// </summary>
		private void soundVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e, String type){
			if(this.FindName("soundVolumeLabel_" + type) != null){
				((Label)FindName("soundVolumeLabel_" + type)).Content = System.Math.Truncate(((Slider)FindName("soundVolume_" + type)).Value).ToString();
			}
		}


		/// <summary>
		/// Refreshes both delay labels whichever slider changed, each shown in whole seconds.
		/// </summary>
		private void delayTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e){
			if(this.FindName("delayTimeChLabel") != null){
				((Label)FindName("delayTimeChLabel")).Content = System.Math.Truncate(((Slider)FindName("delayTimeCh")).Value) + "秒";
			}
			if(this.FindName("delayTimeCoLabel") != null){
				((Label)FindName("delayTimeCoLabel")).Content = System.Math.Truncate(((Slider)FindName("delayTimeCo")).Value) + "秒";
			}
		}



		/// <summary>
		/// Sizes the panels from the window size by fixed margins: a 600x500 window gives a 578x412
		/// tab, a 590x470 main grid and 578x385 inner grids.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e){
			TabControl tab = (TabControl)FindName("tab");
			tab.Width = e.NewSize.Width - 22;
			tab.Height = e.NewSize.Height - 88;

			Grid gridMain = (Grid)FindName("grid_main");
			gridMain.Width = e.NewSize.Width - 10;
			gridMain.Height = e.NewSize.Height - 30;

			Grid gridAll = (Grid)FindName("grid_all");
			gridAll.Width = e.NewSize.Width - 22;
			gridAll.Height = e.NewSize.Height - 115;

			Grid gridTwitter = (Grid)FindName("grid_twitter");
			gridTwitter.Width = e.NewSize.Width - 22;
			gridTwitter.Height = e.NewSize.Height - 115;
		}




		/// <summary>
		/// The regex text box is editable only while the regex filter is ticked.
		/// </summary>
		private void cbx_notShowRegex_Click(object sender, RoutedEventArgs e){
			CheckBox cb = (CheckBox)FindName("cbx_notShowRegex");
			TextBox tb = (TextBox)FindName("txt_notShowRegex");
			if(cb.IsChecked == true){
				tb.IsEnabled = true;
			}else{
				tb.IsEnabled = false;
			}
		}



		/// <summary>
		/// Adds or removes a shortcut to this executable in the user's Startup folder to match
		/// cbx_startup.
		/// </summary>
		private void changeStartupSetting(object sender, EventArgs e){

			Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			AssemblyTitleAttribute myAssemblyTitleAttr = (AssemblyTitleAttribute)
				  Attribute.GetCustomAttribute(myAssembly, typeof(AssemblyTitleAttribute));
			// The assembly title names the shortcut, so changing the title leaves an old shortcut
			// behind under the previous name.
			aplTitle = myAssemblyTitleAttr.Title;
			exeFile = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
			jsFile = Directory.GetParent(System.Windows.Forms.Application.ExecutablePath) + @"\addStartup.js";

			string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
			lnkFile = startupFolder + @"\" + @aplTitle + ".lnk";
			CheckBox cb = (CheckBox)FindName("cbx_startup");
   			if(cb.IsChecked == true) {
				try{
					// An existing shortcut is left as it is, so registering again does nothing.
					if(File.Exists(lnkFile))
						return;

					// A temporary JScript file is written in Shift_JIS; it uses WScript.Shell to
					// create the shortcut.
					using (StreamWriter writer = new StreamWriter(jsFile, false, Encoding.GetEncoding("shift_jis")))
					  {
						writer.WriteLine("ws = WScript.CreateObject('WScript.Shell');");
						writer.WriteLine(@"ln = ws.SpecialFolders('Startup') + '\\' + '" + @aplTitle + ".lnk';");
						writer.WriteLine(@"sc = ws.CreateShortcut(ln);");
						// CurrentDirectory is the directory cscript runs in, set below to the
						// executable's folder, and the target is built from it.
						writer.WriteLine(@"sc.TargetPath = ws.CurrentDirectory + '\\" + @exeFile + @"';");
						writer.WriteLine(@"sc.Save();");
					  }

					if(File.Exists(jsFile)) {
						System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
						startInfo.FileName = "cscript";
						// The //e:jscript switch makes cscript run the file as JScript, and the
						// path is quoted in case it contains spaces.
						startInfo.Arguments = "//e:jscript \"" + jsFile + "\"";
						startInfo.WindowStyle = ProcessWindowStyle.Hidden;
						startInfo.WorkingDirectory = Directory.GetParent(System.Windows.Forms.Application.ExecutablePath).ToString();

						System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo);
						// Waits up to 10 seconds for the script before deleting it; the delete
						// happens whether or not the script has finished.
						p.WaitForExit(10000);

						File.Delete(jsFile);
					}

				}catch(Exception ex){
					System.Windows.Forms.MessageBox.Show(@"スタートアップへの登録に失敗しました。" + "\n\n" + ex.Message, @aplTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}

			}else if(File.Exists(lnkFile)){
				// Only IOException is caught here, so other errors from the delete reach the
				// caller.
				try{
					File.Delete(lnkFile);
				}catch(IOException ex){
					System.Windows.Forms.MessageBox.Show(@"スタートアップからの削除に失敗しました。" + "\n\n" + ex.Message, @aplTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Minimizing hides the window, leaving only the tray icon.
		/// </summary>
		private void Window_StateChanged(object sender, EventArgs e) {
			if (WindowState.Minimized.Equals(((Window)sender).WindowState)) {
				Hide();
			}
		}

		/// <summary>
		/// Shape of the TwitCasting live status JSON; each property name must equal its JSON key.
		/// </summary>
		public class ServiceResult
		{
			/// <summary>
			/// Kept as a string and compared with true in Twitcas_LiveCheck.
			/// </summary>
			public String islive { get; set; }
			public String title { get; set; }
			public String subtitle { get; set; }
		}



		/// <summary>
		/// Turns a status from the user stream into a Twitter alert when it comes from
		/// twitterUserID and passes the filters.
		/// </summary>
		private void Twitter_StatusReceived(StatusMessage message){
			var status = message.Status;
			Console.WriteLine($"{status.User.ScreenName}:{status.Text}");

			// The screen name comparison is exact and case-sensitive.
			if(this.twitterUserID.Equals(status.User.ScreenName)){
				StreamInfo si = new StreamInfo();
				si.type = ALERT_TYPE.TWITTER;
				si.description = status.Text;
				// Every normal in the profile image URL becomes bigger, which picks the larger
				// size of the avatar.
				si.thumbnail = status.User.ProfileImageUrl.Replace("normal", "bigger");
				// The status id serves as the alert's live address, so each tweet is a separate
				// entry in wList.
				si.liveAddress = status.Id.ToString();

				bool show = true;
				this.Dispatcher.Invoke(
					new Action((() => {
						si.displayTime = (int)System.Math.Truncate(((Slider)FindName("displayTime")).Value);
						if(((CheckBox)FindName("cbx_browser")).IsChecked == true){
							si.browserPath = ((TextBox)FindName("browserPath")).Text;
						}
						// Tweets whose source contains nicovideo or Google are hidden when the
						// matching option is ticked; the match is case-sensitive.
						if(((CheckBox)FindName("cbx_notShowNicorepo")).IsChecked == true 
							&& -1 < status.Source.IndexOf("nicovideo")){
							show = false;
						}
						if(((CheckBox)FindName("cbx_notShowGoogle")).IsChecked == true 
							&& -1 < status.Source.IndexOf("Google")){
							show = false;
						}
						// The user's pattern is compiled for each tweet and matched
						// case-insensitively; any match anywhere hides the alert.
						String regStr = ((TextBox)FindName("txt_notShowRegex")).Text;
						if(((CheckBox)FindName("cbx_notShowRegex")).IsChecked == true && !String.IsNullOrEmpty(regStr)){
							Regex regex = new Regex(regStr, RegexOptions.IgnoreCase | RegexOptions.Singleline);
							Match match = regex.Match(status.Text);
							if(match.Success){
								show = false;
							}
						}


					}))
				);

				// show is read only after Invoke returns, so every filter has already run.
				if(show){
					showAlert(si);
				}
			}

		}

	}
}
