using UnityEngine;

public class LbTapStart : MonoBehaviour
{
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}
	
		/// <summary>
		/// This method has no body, so calling it does nothing.
		/// </summary>
		public void complete ()
		{
		}
}
