using UnityEngine;

#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID

public class DynamicLink : MonoBehaviour
{ 
}

#endif 
