/*
 * Rebinds the SkinnedMeshRenderer on this object to transforms in another hierarchy, looking up
 * each name in boneNames and rootBoneName under the given root with Transform.Find, which takes a
 * path relative to that root.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoneData : MonoBehaviour
{
        public string rootBoneName;
        public List<string> boneNames;

        public void Apply(Transform targetRootNode)
        {
                if (targetRootNode == null)
                {
                        Debug.LogError("targetRootNode is null");
                        return;
                }

                SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
                if (smr == null)
                {
                        Debug.LogError("SkinnedMeshRenderer is null");
                        return;
                }

                // Every name is resolved before anything is assigned, so a single missing bone
                // logs and returns with the renderer's bones and root untouched; the list keeps
                // boneNames order, which is the order of the mesh's bone indices.
                List<Transform> newBones = new List<Transform>();
                foreach (string boneName in boneNames)
                {
                        Transform newBone = targetRootNode.Find(boneName);
                        if (newBone == null)
                        {
                                Debug.LogErrorFormat("Failed to find bone {0}", boneName);
                                return;
                        }

                        newBones.Add(newBone);
                }

                var newRootBone = targetRootNode.Find(rootBoneName);
                if (newRootBone == null)
                {
                        Debug.LogErrorFormat("Failed to find bone {0}", rootBoneName);
                        return;
                }

                smr.bones = newBones.ToArray();
                smr.rootBone = newRootBone;
        }
}
