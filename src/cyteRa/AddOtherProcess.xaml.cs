/*
 * A dialog that collects an executable path, parameters and a type choice from the user, and
 * passes them to the main window that opened it. The browse button only fills the path box.
 * Nothing is handed on until the add button checks that the path is not empty, builds an
 * OtherProcessInfo and calls the main window's addOtherProcessInfo.
 */
using System.Windows;
using System.Windows.Controls;

using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace CyteRa
{
    /// <summary>
    /// AddOtherProcess.xaml の相互作用ロジック
    /// </summary>
    public partial class AddOtherProcess : Window
    {
        /// <summary>
        /// Main window that receives the new entry; it is set in the constructor and used only by
        /// the add button.
        /// </summary>
        private cyteRa.MainWindow opener;
        public AddOtherProcess(cyteRa.MainWindow opener)
        {
            InitializeComponent();
            this.opener = opener;
        }

        private void btn_otherProcessSelect_Click(object sender, RoutedEventArgs e)
        {
            //OpenFileDialogクラスのインスタンスを作成
            OpenFileDialog ofd = new OpenFileDialog();

            //はじめのディレクトリを指定する
            ofd.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            //オブション:[ファイルの種類]に表示される選択肢を指定する
            ofd.Filter = "実行ファイル(*.exe)|*.exe|すべてのファイル(*.*)|*.*";
            //オブション:タイトルを設定する
            ofd.Title = "実行ファイルを選択してください";
            //オプション:ダイアログボックスを表示する前に
            //カレントディレクトリを復元する
            ofd.RestoreDirectory = true;

            //ダイアログを表示する
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //OKボタンがクリックされたとき、
                //選択されたファイル名を表示する
                (this.FindName("otherProcessPath") as TextBox).Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Cancel button: it closes the dialog without adding anything.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // パスの指定を確認
            if (string.IsNullOrEmpty(((TextBox)this.FindName("otherProcessPath")).Text))
            {
                // An empty path stops here and the dialog stays open so it can be corrected; the
                // check is only for emptiness, not for whether the file exists.
                System.Windows.Forms.MessageBox.Show("実行ファイルを入力してください。", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // 追加
            var otherProcess = new cyteRa.OtherProcessInfo();
            // type holds the combo's selected index (-1 when nothing is selected) and typeText the
            // text in its selection box, so both depend on the item order in the XAML.
            otherProcess.type = ((ComboBox)this.FindName("otherProcessType")).SelectedIndex;
            otherProcess.typeText = (string)((ComboBox)this.FindName("otherProcessType")).SelectionBoxItem;
            otherProcess.path = ((TextBox)this.FindName("otherProcessPath")).Text;
            otherProcess.param = ((TextBox)this.FindName("otherProcessParam")).Text;

            // The entry reaches the main window before the dialog closes.
            opener.addOtherProcessInfo(otherProcess);

            // ウィンドウを閉じる
            this.Close();
        }
    }
}
