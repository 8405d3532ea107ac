// Stands in for EZCameraShake: shakes are accepted and nothing moves.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public Vector3 PositionInfluence, RotationInfluence;

        /// <summary>
        /// The arguments are dropped, unlike EZCameraShake, which keeps them.
        /// </summary>
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime) { }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        void Awake() { Instance = this; }

        public CameraShakeInstance Shake(CameraShakeInstance shake) { return shake; }
    }
}
