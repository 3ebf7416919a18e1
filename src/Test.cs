/*
 * On Start, collects every MeshRenderer under this object into renderers and tweens the _Dissolve
 * float on each one's own material to 1 over one second.
 */
using DG.Tweening;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class Test : NetworkBehaviour
{
    public List<Material> materials = new List<Material>();
    public List<MeshRenderer> renderers = new List<MeshRenderer>();
    GameObject body;


    // Start is called before the first frame update
    void Start()
    {
        renderers.AddRange(GetComponentsInChildren<MeshRenderer>());
        foreach (var renderer in renderers)
        {
            renderer.material.DOFloat(1, "_Dissolve", 1.0f);
        }
    }
}
