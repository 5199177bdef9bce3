// Temporary: UIMenuAnimations.cs (the menu's animated backdrop) joins the build with the menu scene;
// until then this declares only the event SelrorixMenuCondition listens to. Delete this file when
// UIMenuAnimations.cs joins: that file declares the same event and raises it when the heroine is
// pressed.
public class UIMenuAnimations : UnityEngine.MonoBehaviour
{
	public delegate void voidDelegate();
	public static event voidDelegate EventSelrorixPressed;
}
