/*
 * Keeps a log window of received alerts. addLog puts each StreamInfo at the top of the list for
 * its source and puts a tagged copy at the top of a combined list, then binds every ListBox to its
 * collection. Clicking an entry or changing the selection opens the selected entry of the active
 * tab's list through Alert.openPage, passing the main window along. Closing or minimizing only
 * hides the window, so the same instance and its collections last for the rest of the run and keep
 * growing with each addLog call.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace CyteRa
{
    #region ListView表示するデータのクラス
    /// <summary>
    /// Holds no data; the log lists are bound to StreamInfo instead.
    /// </summary>
    public class AlertLogItem
    {
        public AlertLogItem()
        {
        }
    }

    #endregion

    /// <summary>
    /// AlertLog.xaml の相互作用ロジック
    /// </summary>
    public partial class AlertLog : Window
    {
         private cyteRa.MainWindow opener;

         /// <summary>
         /// Combined log of all sources; its entries are copies whose time text starts with a
         /// source tag.
         /// </summary>
         public ObservableCollection<cyteRa.StreamInfo> allInfoList = new ObservableCollection<cyteRa.StreamInfo>();
         public ObservableCollection<cyteRa.StreamInfo> niconamaInfoList = new ObservableCollection<cyteRa.StreamInfo>();
         public ObservableCollection<cyteRa.StreamInfo> twitcasInfoList = new ObservableCollection<cyteRa.StreamInfo>();
         public ObservableCollection<cyteRa.StreamInfo> youtubeInfoList = new ObservableCollection<cyteRa.StreamInfo>();
         
         /// <summary>
         /// Twitter entries show their description as the title; see addLog.
         /// </summary>
         public ObservableCollection<cyteRa.StreamInfo> twitterInfoList = new ObservableCollection<cyteRa.StreamInfo>();

         public AlertLog(cyteRa.MainWindow opener)
        {
            InitializeComponent();
            this.opener = opener;
        }

        public void addLog(cyteRa.StreamInfo si)
        {
            // ログリストのデータバインド
            ListBox list_all;
            ListBox list_niconama;
            ListBox list_twitcas;
            ListBox list_youtube;
            ListBox list_twitter;

            list_all = this.FindName("list_all") as ListBox;
            list_niconama = this.FindName("list_niconama") as ListBox;
            list_twitcas = this.FindName("list_twitcas") as ListBox;
            list_youtube = this.FindName("list_youtube") as ListBox;
            list_twitter = this.FindName("list_twitter") as ListBox;

            // One timestamp in the current culture's default format is used for both the
            // per-source entry and the combined copy.
            string time = DateTime.Now.ToString();

            string typeString = "";
            
            // A type value outside these four cases goes into no per-source list and gets an empty
            // tag, but it still reaches the combined list.
            switch (si.type)
            {
                case cyteRa.ALERT_TYPE.NICONAMA:
                    typeString = "[ニコ生]";
                    niconamaInfoList.Insert(0, si);
                    break;
                case cyteRa.ALERT_TYPE.TWICAS:
                    typeString = "[ツイキャス]";
                    twitcasInfoList.Insert(0, si);
                    break;
                case cyteRa.ALERT_TYPE.YOUTUBE:
                    typeString = "[YouTube]";
                    youtubeInfoList.Insert(0, si);
                    break;
                case cyteRa.ALERT_TYPE.TWITTER:
                    typeString = "[Twitter]";
                    si.title = si.description;
                    twitterInfoList.Insert(0, si);
                    break;
            }

            // Appends the timestamp to whatever time text si already carries.
            si.time = si.time + time;
            // Only the fields set below are copied, so description is not carried into the
            // combined list.
            cyteRa.StreamInfo newSI = new cyteRa.StreamInfo();
            newSI.title = si.title;
            newSI.type = si.type;
            newSI.thumbnail = si.thumbnail;
            newSI.liveAddress = si.liveAddress;
            newSI.displayTime = si.displayTime;
            newSI.browserPath = si.browserPath;
            newSI.delayTime = si.delayTime;

            // For example, a YouTube alert gets "[YouTube] " followed by the timestamp here.
            newSI.time = typeString + " " + time;
            allInfoList.Insert(0, newSI);

            // ItemsSource is set again on every call; the ObservableCollection inserts above are
            // what refresh the visible rows.
            list_all.DataContext = this;
            list_all.ItemsSource = allInfoList;

            list_niconama.DataContext = this;
            list_niconama.ItemsSource = niconamaInfoList;

            list_twitcas.DataContext = this;
            list_twitcas.ItemsSource = twitcasInfoList;

            list_youtube.DataContext = this;
            list_youtube.ItemsSource = youtubeInfoList;

            list_twitter.DataContext = this;
            list_twitter.ItemsSource = twitterInfoList;
        }

        /// <summary>
        /// Handles every list despite its name. Tab indexes 0 to 4 must match the XAML tab order:
        /// all, niconama, twitcas, youtube, twitter. Any other index leaves streamInfo null.
        /// </summary>
        private void list_niconama_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cyteRa.StreamInfo streamInfo = null;
            if (((TabControl)this.FindName("log_tab")).SelectedIndex == 0)
            {
                streamInfo = (cyteRa.StreamInfo)((ListBox)this.FindName("list_all")).SelectedItem;
            }
            else if (1 == ((TabControl)this.FindName("log_tab")).SelectedIndex)
            {
                streamInfo = (cyteRa.StreamInfo)((ListBox)this.FindName("list_niconama")).SelectedItem;
            }
            else if (2 == ((TabControl)this.FindName("log_tab")).SelectedIndex)
            {
                streamInfo = (cyteRa.StreamInfo)((ListBox)this.FindName("list_twitcas")).SelectedItem;
            }
            else if (3 == ((TabControl)this.FindName("log_tab")).SelectedIndex)
            {
                streamInfo = (cyteRa.StreamInfo)((ListBox)this.FindName("list_youtube")).SelectedItem;
            }
            else if (4 == ((TabControl)this.FindName("log_tab")).SelectedIndex)
            {
                streamInfo = (cyteRa.StreamInfo)((ListBox)this.FindName("list_twitter")).SelectedItem;
            }
            
            // When nothing is selected, such as an empty list, nothing is opened.
            if (streamInfo != null)
            {
                cyteRa.Alert.openPage(streamInfo.liveAddress, streamInfo.type, this.opener);
            }
        }

        private void list_niconama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler ignores its arguments, so a selection change made with the keyboard also
            // opens the page.
            list_niconama_MouseLeftButtonDown(null, null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this instance and its logs alive, so the main window can
            // show it again.
            e.Cancel = true;
            this.Hide();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Reads the state from sender, so this handler must be attached to a Window.
            if (WindowState.Minimized.Equals(((Window)sender).WindowState))
            {
                // 最小化ではなく隠すようにする
                Hide();
            }
        }
    }
}
