using UnityEngine;
#if PLATFORM_PS5
using UnityEngine.PS5.Savedata;
#endif

public class PS5UDSManager: SingletonMonoBehaviour<PS5UDSManager>
{
}
