/*
 * Scroll item whose Start and UpdateItem are empty, so it binds no data.
 */
using UnityEngine;

public class ReplayItem : MonoBehaviour, IScrollItem
{
	private void Start()
	{
	}

	public void UpdateItem(int index)
	{
	}
}
