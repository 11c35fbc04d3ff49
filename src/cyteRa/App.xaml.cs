using System.Windows;

namespace cyteRa{
    public partial class App : Application{}
}
