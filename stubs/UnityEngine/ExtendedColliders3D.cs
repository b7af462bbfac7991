// Stand-in for the third-party ExtendedColliders3D collider component: PlayerController.Init only looks it up.
public class ExtendedColliders3D : UnityEngine.MonoBehaviour { }
