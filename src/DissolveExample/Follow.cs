/*
 * Bobs the object vertically between its starting position and height units above it, at a rate
 * set by speed.
 */
using UnityEngine;

namespace DissolveExample
{
    public class Follow : MonoBehaviour
    {
        [Range(0f, 5f)]
        public float speed;
        public float height;

        Vector3 pos;

        private void Start()
        {
            pos = transform.position;
        }

        private void Update()
        {
            float value = Mathf.PingPong(Time.time * speed, height);

            transform.position= pos + value * Vector3.up;
        }
    }
}
