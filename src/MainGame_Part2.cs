public partial class MainGame
{
	
}
