using UnityEngine;
using System.Collections.Generic;

// this class's sole purpose is to exist so we don't waste crapton of Update cycles; instead, this
// uses trigger detection logic to know when stuff can be attacked.
// the human object that contains this class will manage its own lifetime.
public class HumanMeleeAttackArea : MonoBehaviour
{
    /// <summary>
    /// Trigger layer for the area; collisions it gets depend on the project's layer matrix.
    /// </summary>
    public const int LAYER_IDX = 19; // NORMAL_ACT_REGION

    public List<InfectedBase> m_duders; //could use a dict<FSM, InfectedBase>, but that's just weird
    public HumanMeleeComponent m_parent;

    // Separate in case of changing targets, other shit
    public void Attach(HumanMeleeComponent parent)
    {
        this.m_duders = new List<InfectedBase>();
        this.gameObject.layer = HumanMeleeAttackArea.LAYER_IDX;
        this.transform.parent = parent.transform;
        this.transform.localPosition = Vector3.zero;

        // Sphere Col
        this.m_parent = parent;
        // Unity sends trigger events only when one side has a Rigidbody; kinematic keeps physics
        // from moving it.
        var rb = this.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
        rb.isKinematic = true;

        var sc = this.gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
        // Range is read once here; later changes to m_meleeRange do not resize the sphere.
        sc.radius = this.m_parent.m_meleeRange;
        sc.isTrigger = true;
    }

    // TRIGGERED, ADD A DUDE
    public void OnTriggerEnter(Collider other)
    {
        // Cache em
        var dude = other.gameObject.GetComponent<InfectedBase>();
        if(dude == null)
        {
            return;
        }

        // Duplicates are possible if an infected has several colliders; Remove takes out only one
        // entry per exit.
        this.m_duders.Add(dude);
    }

    // TRIGGERED, REMOVE TEH DUDE
    public void OnTriggerExit(Collider other)
    {
        var dude = other.gameObject.GetComponent<InfectedBase>();
        if(dude == null)
        {
            return;
        }
        this.m_duders.Remove(dude);
    }

    // dude could have left radius but still on our threshold.  Find a target, bro.
    public bool IsStillInRange(InfectedBase dude)
    {
        return this.m_duders.Contains(dude);
    }

    // Don't check IsStillInRange(), HumanMeleeComponent does that
    public InfectedBase GetTarget()
    {
        // Remove people that don't actually exist
        this.m_duders.RemoveNulls<InfectedBase>(false);

        InfectedBase target = null;
        float maxDot = -1f;

        // Picks the infected most directly in front of the parent; the first valid one always wins
        // over the -1 start.
        foreach(var dude in this.m_duders)
        {
            if(dude == null)
            {
                continue;
            }

            // Skip move-cut guys
            if(dude.m_follower == null)
            {
                continue;
            }

            var dir = (dude.transform.position - this.m_parent.transform.position).normalized;
            var dot = Vector3.Dot(dir, this.m_parent.transform.forward);

            // Perfect angle, boooiisshhh
            if(target == null || dot > maxDot)
            {
                target = dude;
                maxDot = dot;
            }
        }

        return target;
    }
}
