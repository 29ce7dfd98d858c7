/*
 * Keeps one component per subclass T. Instance caches the first match found by FindObjectOfType,
 * and Awake destroys this component, but not its GameObject, when it is a different one.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T: MonoBehaviour
{
    private static T instance;
    
    public static T Instance{
        get {
            if(instance == null) {
                instance = (T)FindObjectOfType(typeof(T));
            }
            
            return instance;
        }
    }
    
    protected void Awake () {
        CheckInstance();
    }
    
    protected bool CheckInstance(){
        if(this == Instance)
            return true;
        
        DestroyImmediate(this);
        return false;
    }
}
