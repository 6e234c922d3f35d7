/*
 * Waits half a second plus one more frame after this object starts, then loads the game scene by
 * name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
 
public class BufferSceneLoader : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(countDown());
    }

    IEnumerator countDown() {
        yield return new WaitForSeconds(.5f);
        yield return null;
        SceneManager.LoadScene ("Prod_GameScene");
    }
}
