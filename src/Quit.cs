/*
 * Sair quits the running application through Application.Quit.
 */
using UnityEngine;

public class Quit : MonoBehaviour
{
    public void Sair(){
    	Application.Quit();
    }
}
