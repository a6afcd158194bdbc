/*
 * Title screen that loads the MainGame scene when the Jump button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Title : MonoBehaviour
{
    void Start()
    {}
    void Update(){
        if(Input.GetButtonDown("Jump")){
            SceneManager.LoadScene("MainGame");
        }
    }
}
