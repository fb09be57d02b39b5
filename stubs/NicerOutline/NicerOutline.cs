// Stand-in for the NicerOutline UI text effect: keeps its colour, draws nothing.
namespace UnityEngine.UI
{
	public class NicerOutline : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}
}
