/*
 * Builds and fills inventory item materials. An item's name selects an image set, and its
 * RandomSeed seeds a System.Random, so the same item gets the same colors and detail texture every
 * time. Items whose PrimaryRarity Id is 2 or more also get a random detail texture with a
 * complementary color. Items with no matching set, or whose base texture fails to load, get the
 * default image in white with no detail. Materials from BuildMaterial belong to the caller, who
 * frees them with DerefMaterial.
 */
using UnityEngine;
using System;

public class InvItemImgRegistry : SingletonResource<InvItemImgRegistry>
{
	[Serializable]
	public class ImageSet {
		public string m_itemName;
		public string[] m_detailImages;
	}
	public ImageSet[] m_imageSet;

	public Texture2D m_defaultImage;
	public Shader m_invItemShader;

	public void DerefMaterial( Material m )
	{
		if (m != null) {
			UnityEngine.Object.Destroy(m);
		}
	}
	
	private Texture2D GetBaseTexture(string texName) {
		string fullPath = "InventoryItems/" + texName;
		Texture2D t = Resources.Load(fullPath, typeof(Texture2D)) as Texture2D;
		if (t == null) {
			Debug.LogError("Failed to load base invitem tex " + texName);
		}
		return t;
	}
	private Texture2D GetDetailTexture(string texName, string baseName) {
		string fullPath = "InventoryItems/" + baseName + "/" + texName;
		Texture2D t = Resources.Load(fullPath, typeof(Texture2D)) as Texture2D;
		if (t == null) {
			Debug.LogError("Failed to load detail invitem tex " + baseName + "/" + texName);
		}
		return t;
	}

	public Material BuildMaterial(InventoryItem item) {
		Material newM = new Material(m_invItemShader);
		SetupMaterial(newM, item);
		return newM;
	}

	public void SetupMaterial(Material m, InventoryItem item) {
		string itemName = item.Name.m_string;
		Color c;
		for (int i = 0; i < m_imageSet.Length; i++) {
			if (m_imageSet[i].m_itemName == itemName) {
				int seed = item.RandomSeed;
				System.Random rand = new System.Random(seed);
				Texture2D baseTex = GetBaseTexture(m_imageSet[i].m_itemName);
				if (baseTex != null) {
					m.mainTexture = baseTex;
					
					// The order of these draws, and of the detail draws below, fixes each seed's
					// look; reordering them changes the appearance of every existing item.
					float hueChoice = (float)rand.NextDouble();
					float hue = (float)rand.NextDouble();
					float sat = UnityEngine.Mathf.Lerp(0.5f, 0.6f, (float)rand.NextDouble());
					float value = UnityEngine.Mathf.Lerp(0.65f, 0.9f, (float)rand.NextDouble());
					
					// About 12% of seeds get a dark gray (20% white, alpha 1) and about 13% get a
					// gray between 40% and 95% white; the rest get an HSV color. For example,
					// hueChoice 0.2 takes the second branch.
					if (hueChoice < 0.12f) {
						c = Color.white * 0.2f;
						c.a = 1f;
					}
					else if (hueChoice < 0.25f) {
						c = Color.Lerp(Color.black, Color.white, 0.4f + ((float)rand.NextDouble() * 0.55f));
					}
					
					else {
						c = RRGUITools.hsv_to_rgb(hue, sat, value);
					}
					
					m.SetColor("_Color", c);
					if (item.PrimaryRarity != null && item.PrimaryRarity.Id >= 2 && m_imageSet[i].m_detailImages.Length > 0) {
						string detailname = m_imageSet[i].m_detailImages[(rand.Next() % m_imageSet[i].m_detailImages.Length)];
						Texture2D dtex = GetDetailTexture(detailname, itemName);
						
						if (dtex != null) {
							m.SetTexture("_DetailTex", dtex);
							c = RRGUITools.RandomHSVCompliment(rand, hue, sat, value);
							m.SetColor("_DetailColor", c);
							return;
						}
					}
					
					m.SetTexture("_DetailTex",null);
					m.SetColor("_DetailColor", new Color(0f, 0f, 0f, 0f));
					
					return;
				}
				break;
			}
		}
		
		Debug.LogWarning("no texture set for item " + itemName);
		m.mainTexture = m_defaultImage;
		m.SetColor("_Color", Color.white);
		m.SetTexture("_DetailTex", null);
		m.SetColor("_DetailColor", new Color(0f, 0f, 0f, 0f));
	}
}
