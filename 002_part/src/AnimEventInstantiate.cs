/*
 * Spawns prefabs from animation events at this object's pose or, after a chance roll, at a named
 * bone of a child skinned mesh.
 */
using UnityEngine;

public class AnimEventInstantiate : MonoBehaviour {
    //Called from an animation event to instantiate an object
    private void InstantiateThing( GameObject prefab )
    {
        GameObject.Instantiate(prefab, transform.position, transform.rotation);
    }

    private void InstantiateThing_Chance_NA_BoneName( AnimationEvent thing )
    {
        // A chance of 1 or more always spawns; below 1, for example 0.25, the spawn goes ahead
        // only when the roll comes out at most 0.25, and if no bone matches the name it falls back
        // to this transform.
        if(thing.floatParameter < 1.0f && Random.Range(0.0f, 1.0f) > thing.floatParameter)
        {
            return;
        }
        Transform spawnPos = transform;

        if ( thing.stringParameter != string.Empty )
        {
            SkinnedMeshRenderer s = GetComponentInChildren<SkinnedMeshRenderer>();
            for ( int i = 0; i < s.bones.Length; ++i )
            {
                if ( s.bones[i].name == thing.stringParameter )
                {
                    spawnPos = s.bones[i].transform;
                    break;
                }
            }
        }

        UnityEngine.Object.Instantiate( thing.objectReferenceParameter, spawnPos.position, spawnPos.rotation );
    }
}
