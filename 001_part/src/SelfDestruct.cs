using UnityEngine;

/// <summary>
/// Counts down m_deathTime and, on reaching zero, calls the delegate, then hides the renderer,
/// returns the object to its pool, removes it through JALVANEXResetable, or destroys it, in that
/// order of preference.
/// </summary>
[RequireComponent(typeof(JALVANEXResetable))]
public class SelfDestruct : MonoBehaviour, JALVANEXNotifyReset
{
   public float m_deathTime = 0.0f;
   private float m_initialDeathTime;
   public bool m_bHideOnly = false;

   private OnDestroyDelegate m_del;
   public delegate void OnDestroyDelegate();
   
   public void SetOnDestroyDelegate(OnDestroyDelegate del)
   {
      m_del = del;
   }

   void Start()
   {
      // Captured once in Start so OnReset can restore the full countdown.
      m_initialDeathTime = m_deathTime;
   }
   
   public void OnReset()
   {
      m_deathTime = m_initialDeathTime;
   }
   
   void Update()
   {
      m_deathTime -= Time.deltaTime;
      // Update keeps running after hiding, so with m_bHideOnly the delegate is called again every
      // frame.
      if (m_deathTime <= 0.0f)
      {
         if (m_del != null)
            m_del();
         // Without a renderer, hide-only falls through to pool return or removal.
         if (m_bHideOnly && renderer!=null)
         {
            renderer.enabled = false;
         }
         else
         {
            JALVANEXGameObjectPoolMember pooledMember = GetComponent<JALVANEXGameObjectPoolMember>();
            if (pooledMember != null)
            {
               pooledMember.PoolReturn();
            }
            else
            {
               JALVANEXResetable resetable = GetComponent<JALVANEXResetable>();
               if (resetable != null)
               {
                  JALVANEXResetable.Remove(gameObject);
               }
               else
               {
                  GameObject.Destroy(this.gameObject);
               }
            }
         }
      }
   }
}
