/*
 * Holds the static new-game flag that menus set before loading the game scene and that Board reads
 * in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTypeManager : MonoBehaviour
{
    public Button resumeButton;

    public static bool isNewGame;

    void Awake(){
        // The button is only ever enabled here, never disabled, so without a save it keeps its
        // scene state.
        if(resumeButton != null){
    		if(Data.HasSavedGame()) {
    			resumeButton.interactable = true;
    		}
    	}
    }
}
