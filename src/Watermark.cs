using UnityEngine;



/// <summary>
/// Watermark object kept alive across scene loads
/// </summary>
public class Watermark : MonoBehaviour
{
    
    /// <summary>
    /// Keeps the watermark across scene loads, so creators must check for an existing one.
    /// </summary>
    void Awake(){
    	DontDestroyOnLoad(gameObject);
    }
}
