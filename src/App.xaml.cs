namespace ElraRix {

	public partial class App : System.Windows.Application {

	}
}
