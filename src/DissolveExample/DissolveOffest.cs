using System.Collections.Generic;
using UnityEngine;

namespace DissolveExample
{
    public class DissolveOffest : MonoBehaviour
    {
        bool PingPong;
        // Start is called before the first frame update
        void Start()
        {
            var renderers = GetComponents<Renderer>();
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
            // The flag is never cleared, so a single press starts the sweep for the rest of the
            // run.
            if (Input.GetKeyDown(KeyCode.I)) { PingPong = true; }
            if (PingPong) {
                float value = Mathf.PingPong(Time.time * .5f, 1.6f);
                // Shifts the 0 to 1.6 range down to -0.5 to 1.1; at Time.time 2 the input is 1.0,
                // giving 1.0 - 0.5 = 0.5.
                value -= .5f;
                SetValue(value);
            }
        }

        public void SetValue(float value)
        {
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetVector("_DissolveOffest", new Vector4(0, value,0,0));
            }
        }

        List<Material> materials = new List<Material>();
    }
}
