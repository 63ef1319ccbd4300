// Stand-in for EasyButtons.
namespace EasyButtons
{
	public class ButtonAttribute : System.Attribute { }
}
