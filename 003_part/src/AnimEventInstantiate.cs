/*
 * Spawns a prefab from animation events at this transform or, in the chance handler, at a bone
 * matched by name in the first child skinned mesh.
 */
using UnityEngine;

public class AnimEventInstantiate : MonoBehaviour
{
    void InstantiateThing(GameObject prefab)
    {
        Instantiate(prefab, transform.position, transform.rotation);
    }

    void InstantiateThing_Chance_NA_BoneName(AnimationEvent animEvent)
    {
        // A float of 1 or more always spawns; 0.3 spawns only when the random roll is at most 0.3.
        if(animEvent.floatParameter<1.0f)
        {
            if(Random.Range(0.0f, 1.0f)>animEvent.floatParameter)
                return;
        }
        Transform t = transform;

        if(animEvent.stringParameter!=string.Empty)
        {
            SkinnedMeshRenderer r = this.GetComponentInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < r.bones.Length; i++)
            {
                if (r.bones[i].name == animEvent.stringParameter)
                {
                    t = r.bones[i].transform;
                    break;
                }
            }
        }

        Instantiate(animEvent.objectReferenceParameter, t.position, t.rotation);
    }

}
