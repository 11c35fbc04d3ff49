/*
 * Holds the application's options as a mutable set of get/set properties over private fields, with
 * no validation, change notification or persistence of its own. The constructor fixes only
 * alertPosition at 0 and displayTime at 15. Every other bool starts false, every double 0.0, and
 * every string and both collections null. Each property reads and writes its field directly, so a
 * value comes back unchanged, and a collection handed in is shared by reference with whoever
 * passed it. Callers that need the lists must assign them before adding items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace cyteRa {
    /// <summary>
    /// 取得・設定項目
    /// </summary>
    public class Settings {
        #region 変数名前空間宣言
        /// <summary>
        /// Per-source on/off flags that default to false, because the constructor leaves them
        /// unset.
        /// </summary>
        private bool _niconama;
        private bool _twitcas;
        private bool _twitter;
        private bool _youtube;
        private int _alertPosition; //=0
        private int _displayTime; //=15
        /// <summary>
        /// Sound options repeat as one group of four per source: an enable flag, a volume, a file
        /// path and a loop flag.
        /// </summary>
        private bool _soundNico;
        /// <summary>
        /// Volume is stored as any double with no clamping, so out-of-range or NaN values pass
        /// straight through.
        /// </summary>
        private double _soundVolumeNico;
        private string _soundPathNico;
        private bool _soundLoopNico;
        private bool _soundTwicas;
        private double _soundVolumeTwicas;
        private string _soundPathTwicas;
        private bool _soundLoopTwicas;
        private bool _soundYoutube;
        private double _soundVolumeYoutube;
        private string _soundPathYoutube;
        private bool _soundLoopYoutube;
        private bool _soundTwitter;
        private double _soundVolumeTwitter;
        private string _soundPathTwitter;
        private bool _soundLoopTwitter;
        private bool _showAutoNico;
        /// <summary>
        /// Two delay values kept as doubles; nothing in this class gives their unit or limits.
        /// </summary>
        private double _delayTimeCh;
        private double _delayTimeCo;
        private bool _showAutoTcas;
        private bool _showAutoYoutube;
        private bool _showAutoTwitter;
        private bool _otherBrowser;
        private string _otherBrowserPath;
        private bool _otherProcess;
        /// <summary>
        /// Null until assigned; the constructor does not create this collection.
        /// </summary>
        private ObservableCollection<OtherProcessInfo> _otherProcessList;
        private bool _startup;
        private bool _mirrorNotAlert;
        private bool _notShowNicorepo;
        private bool _notShowGoogle;
        private bool _notShowRegex;
        /// <summary>
        /// Stored as raw text and not compiled here, so an invalid pattern is accepted and kept.
        /// </summary>
        private string _notShowRegexText;
        /// <summary>
        /// Also left null by the constructor, so a list must be assigned before any user id can be
        /// added.
        /// </summary>
        private List<string> _niconamaUserIdList;
        private string _twitcasUserID;
        private string _youtubeChannelID;
        private string _twitterUserID;
        #endregion

        #region プロパティ
        /// <summary>
        /// Plain pass-through: the setter stores the value with no check and raises no event.
        /// </summary>
        public bool niconama {
            get {
                return _niconama;
            }
            set {
                _niconama = value;
            }
        }

        public bool twitcas {
            get {
                return _twitcas;
            }
            set {
                _twitcas = value;
            }
        }

        public bool twitter {
            get {
                return _twitter;
            }
            set {
                _twitter = value;
            }
        }

        public bool youtube {
            get {
                return _youtube;
            }
            set {
                _youtube = value;
            }
        }

        /// <summary>
        /// Stored as any int; no range is enforced, even though the constructor starts it at 0.
        /// </summary>
        public int alertPosition {
            get {
                return _alertPosition;
            }
            set {
                _alertPosition = value;
            }
        }

        /// <summary>
        /// Zero or negative values are accepted as well, because the setter does not check.
        /// </summary>
        public int displayTime {
            get {
                return _displayTime;
            }
            set {
                _displayTime = value;
            }
        }

        /// <summary>
        /// Off by default and stored separately from the volume and path, so a path can be set
        /// while sound stays disabled.
        /// </summary>
        public bool soundNico {
            get {
                return _soundNico;
            }
            set {
                _soundNico = value;
            }
        }

        /// <summary>
        /// Returns exactly what was set, with no clamping to a volume range.
        /// </summary>
        public double soundVolumeNico {
            get {
                return _soundVolumeNico;
            }
            set {
                _soundVolumeNico = value;
            }
        }

        /// <summary>
        /// Returns null when never set, since the constructor leaves it unassigned.
        /// </summary>
        public string soundPathNico {
            get {
                return _soundPathNico;
            }
            set {
                _soundPathNico = value;
            }
        }

        /// <summary>
        /// Only a flag; this class does not decide how looping is applied.
        /// </summary>
        public bool soundLoopNico {
            get {
                return _soundLoopNico;
            }
            set {
                _soundLoopNico = value;
            }
        }

        public bool soundTwicas {
            get {
                return _soundTwicas;
            }
            set {
                _soundTwicas = value;
            }
        }

        public double soundVolumeTwicas {
            get {
                return _soundVolumeTwicas;
            }
            set {
                _soundVolumeTwicas = value;
            }
        }

        public string soundPathTwicas {
            get {
                return _soundPathTwicas;
            }
            set {
                _soundPathTwicas = value;
            }
        }

        public bool soundLoopTwicas {
            get {
                return _soundLoopTwicas;
            }
            set {
                _soundLoopTwicas = value;
            }
        }

        public bool soundYoutube {
            get {
                return _soundYoutube;
            }
            set {
                _soundYoutube = value;
            }
        }

        public double soundVolumeYoutube {
            get {
                return _soundVolumeYoutube;
            }
            set {
                _soundVolumeYoutube = value;
            }
        }

        public string soundPathYoutube {
            get {
                return _soundPathYoutube;
            }
            set {
                _soundPathYoutube = value;
            }
        }

        public bool soundLoopYoutube {
            get {
                return _soundLoopYoutube;
            }
            set {
                _soundLoopYoutube = value;
            }
        }

        public bool soundTwitter {
            get {
                return _soundTwitter;
            }
            set {
                _soundTwitter = value;
            }
        }

        public double soundVolumeTwitter {
            get {
                return _soundVolumeTwitter;
            }
            set {
                _soundVolumeTwitter = value;
            }
        }

        public string soundPathTwitter {
            get {
                return _soundPathTwitter;
            }
            set {
                _soundPathTwitter = value;
            }
        }

        public bool soundLoopTwitter {
            get {
                return _soundLoopTwitter;
            }
            set {
                _soundLoopTwitter = value;
            }
        }

        /// <summary>
        /// Defaults to false; like the other showAuto flags, it is a bare stored bool.
        /// </summary>
        public bool showAutoNico {
            get {
                return _showAutoNico;
            }
            set {
                _showAutoNico = value;
            }
        }

        /// <summary>
        /// Plain double pass-through; no unit or bound is applied here.
        /// </summary>
        public double delayTimeCh {
            get {
                return _delayTimeCh;
            }
            set {
                _delayTimeCh = value;
            }
        }

        public double delayTimeCo {
            get {
                return _delayTimeCo;
            }
            set {
                _delayTimeCo = value;
            }
        }

        public bool showAutoTcas {
            get {
                return _showAutoTcas;
            }
            set {
                _showAutoTcas = value;
            }
        }

        public bool showAutoYoutube {
            get {
                return _showAutoYoutube;
            }
            set {
                _showAutoYoutube = value;
            }
        }

        public bool showAutoTwitter {
            get {
                return _showAutoTwitter;
            }
            set {
                _showAutoTwitter = value;
            }
        }

        /// <summary>
        /// The getter returns the same List instance, so edits made through it change these
        /// settings directly.
        /// </summary>
        public List<string> niconamaUserIdList {
            get {
                return _niconamaUserIdList;
            }
            // Replaces the whole list reference; the previous list is neither copied nor merged.
            set {
                _niconamaUserIdList = value;
            }
        }

        public bool otherBrowser {
            get {
                return _otherBrowser;
            }
            set {
                _otherBrowser = value;
            }
        }

        /// <summary>
        /// Null until set, and the path is not checked for existence here.
        /// </summary>
        public string otherBrowserPath {
            get {
                return _otherBrowserPath;
            }
            set {
                _otherBrowserPath = value;
            }
        }

        public bool otherProcess {
            get {
                return _otherProcess;
            }
            set {
                _otherProcess = value;
            }
        }

        /// <summary>
        /// ObservableCollection reports item adds and removes, but assigning a new collection
        /// through this setter raises nothing, since the class declares no change notification.
        /// </summary>
        public ObservableCollection<OtherProcessInfo> otherProcessList {
            get {
                return _otherProcessList;
            }
            set { _otherProcessList = value; }
        }

        /// <summary>
        /// A stored flag only; this class performs no registration of its own.
        /// </summary>
        public bool startup {
            get {
                return _startup;
            }
            set {
                _startup = value;
            }
        }

        public bool mirrorNotAlert {
            get {
                return _mirrorNotAlert;
            }
            set {
                _mirrorNotAlert = value;
            }
        }

        public bool notShowNicorepo {
            get {
                return _notShowNicorepo;
            }
            set {
                _notShowNicorepo = value;
            }
        }

        public bool notShowGoogle {
            get {
                return _notShowGoogle;
            }
            set {
                _notShowGoogle = value;
            }
        }

        /// <summary>
        /// This flag and notShowRegexText are independent, so the flag can be true while the text
        /// is still null.
        /// </summary>
        public bool notShowRegex {
            get {
                return _notShowRegex;
            }
            set {
                _notShowRegex = value;
            }
        }

        public string notShowRegexText {
            get {
                return _notShowRegexText;
            }
            set {
                _notShowRegexText = value;
            }
        }

        /// <summary>
        /// Identifier strings are stored verbatim, with no trimming or format check.
        /// </summary>
        public string twitcasUserID {
            get {
                return _twitcasUserID;
            }
            set {
                _twitcasUserID = value;
            }
        }

        public string youtubeChannelID {
            get {
                return _youtubeChannelID;
            }
            set {
                _youtubeChannelID = value;
            }
        }

        public string twitterUserID {
            get {
                return _twitterUserID;
            }
            set {
                _twitterUserID = value;
            }
        }

        #endregion

        #region コンストラクタ Settings()
        /// <summary>
        /// Sets only two fields; all others keep the language defaults (false, 0.0, null),
        /// including both collections.
        /// </summary>
        public Settings() {
            // Zero is already the default for an int, so this assignment leaves the starting value
            // unchanged.
            _alertPosition = 0;
            // 表示時間 15秒
            _displayTime = 15;
        }
        #endregion
    }
}
