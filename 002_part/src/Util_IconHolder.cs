/*
 * On disable, hands its sprite back to the HUD icon cache, or destroys the sprite's GameObject
 * when m_bNoCache is set; with no sprite, nothing happens.
 */
using UnityEngine;

public class Util_IconHolder : MonoBehaviour
{
    public SpriteRoot m_sprite;
    public bool m_bNoCache;

    public void OnDisable()
    {
        if (m_sprite != null)
        {
            if (m_bNoCache)
            {
                Object.Destroy(m_sprite.gameObject);
            }
            else
            {
                HUDManager.Hud.ReturnIcon(m_sprite);
            }
        }
    }
}
