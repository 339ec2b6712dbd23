using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows the splash for 2.75 seconds, then loads the launcher.
/// </summary>
public class Splash : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Invoke("ChangeScene",2.75f);
    }
    void ChangeScene(){
        SceneManager.LoadScene("Launcher");
    }
}
