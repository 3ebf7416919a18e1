/*
 * Collects the materials of every renderer on this object and its children in Start, then each
 * frame writes a value sweeping between 0 and 1 into their "_Dissolve" float through SetValue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DissolveExample
{
    public class DissolveChilds : MonoBehaviour
    {
        bool PingPong;
        // Start is called before the first frame update
        void Start()
        {
            var renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                materials.AddRange(renderers[i].materials);
            }
        }

        void Reset()
        {
            Start();
            SetValue(0f);
        }

        // Update is called once per frame
        void Update()
        {
            // At Time.time 3 the input is 1.5, which reflects back to 0.5, so one full 0 to 1 to 0
            // cycle takes four seconds.
            float value = Mathf.PingPong(Time.time * .5f, 1f);
            SetValue(value);
        }

        public void SetValue(float value)
        {
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetFloat("_Dissolve", value);
            }
        }

        List<Material> materials = new List<Material>();
    }
}
