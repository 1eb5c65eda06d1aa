// Stand-in for the Nend ad components (icon and banner ads). There are no ads here: Hide and Show do nothing.
using UnityEngine;

public class NendAdIcon : MonoBehaviour
{
	public void Show() { }
	public void Hide() { }
}

public class NendAdBanner : MonoBehaviour
{
	public void Show() { }
	public void Hide() { }
}
