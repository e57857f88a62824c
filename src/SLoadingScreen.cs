/*
 * A serializable group made of a loading-screen panel, a background color and a list of images.
 * SetActive shows or hides the panel and turns each listed image on or off along with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct SLoadingScreen
{
	[SerializeField]
	private GameObject _guiPanel;
	public GameObject GuiPanel { get { return _guiPanel; } set { _guiPanel = value; } }

	[SerializeField]
	private Color _backColor;
	public Color BackColor { get { return _backColor; } set { _backColor = value; } }

	[SerializeField]
	private List<UnityEngine.UI.Image> _images;
	public List<UnityEngine.UI.Image> Images { get { return _images; } set { _images = value; } }

	public void SetActive(bool active)
	{
		GuiPanel.SetActive(active);
		foreach(UnityEngine.UI.Image image in this.Images)
		{
			image.enabled = active;
		}
	}
}
