/*
 * Spawns copies of a prefab along a spline once, in Start, as children of this object. It can also
 * turn each copy to face along the spline. A missing spline or prefab is reported with
 * Debug.LogError and nothing is spawned.
 */
using UnityEngine;

namespace PrilaLia {
    public class SplinePlacer : MonoBehaviour
    {
        [SerializeField]
        private Spline m_spline = null;

        [SerializeField]
        private GameObject m_objectToSpawn = null;

        [SerializeField]
        private bool m_faceDirection = false;

        [SerializeField]
        private DirectionVector m_rotationDirection = DirectionVector.UP;

        /// <summary>
        /// Also sets the spacing in spline time: copies sit every 1/m_density, from 0 up to but not
        /// including 1.
        /// </summary>
        [SerializeField]
        private float m_density = 3f; // Number of objects to generate along the spline

        public enum DirectionVector
        {
            UP,
            DOWN,
            FORWARD,
            BACKWARD,
            LEFT,
            RIGHT
        }

        // Start is called before the first frame update
        void Start()
        {
            if (this.m_spline != null) {
                // Generate objects along spline
                float time = 0.0f;
                float timeDelta = 1.0f / m_density;

                if (m_objectToSpawn != null) {
                    // The float bound rounds the count up. A density of 3 gives copies at times 0,
                    // 1/3 and 2/3, while 2.5 gives three copies at 0, 0.4 and 0.8. A density of
                    // zero or less spawns nothing.
                    for (int i = 0; i < m_density; i++) {
                        Vector3 pos = m_spline.GetPoint(time);

                        // Instantiate places the copy at pos in world space and then parents it to
                        // this transform.
                        GameObject obj = Instantiate(m_objectToSpawn, pos, Quaternion.identity, transform);

                        if (m_faceDirection) {
                            // Calculate rotation
                            Vector3 directionVector = Vector3.zero;
                            // The chosen axis of this placer's transform, not of the copy, becomes
                            // the up hint for LookAt.
                            switch (m_rotationDirection) {
                                case DirectionVector.UP:
                                    directionVector = transform.up;
                                    break;
                                case DirectionVector.DOWN:
                                    directionVector = -transform.up;
                                    break;
                                case DirectionVector.LEFT:
                                    directionVector = -transform.right;
                                    break;
                                case DirectionVector.RIGHT:
                                    directionVector = transform.right;
                                    break;
                                case DirectionVector.FORWARD:
                                    directionVector = transform.forward;
                                    break;
                                case DirectionVector.BACKWARD:
                                    directionVector = -transform.forward;
                                    break;
                                default:
                                    break;
                            }

                            // LookAt turns the copy's forward axis toward pos offset by the
                            // spline's velocity at this time, so it points along that vector. Its
                            // up stays as close as possible to the chosen axis.
                            obj.transform.LookAt(pos + m_spline.GetVelocity(time), directionVector);    
                        }
                        time += timeDelta;
                    }
                } else {
                    // Passing gameObject as the context lets the console entry select this object.
                    Debug.LogError("Object to spawn on spline is null", gameObject);
                }
            } else {
                Debug.LogError("Spline is null", gameObject);
            }
               
        }
    }
}
