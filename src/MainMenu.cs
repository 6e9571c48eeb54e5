/*
 * Wires the main menu buttons in Awake. New game and continue both set GameTypeManager.isNewGame
 * before loading scene "2", while rules and options load scenes "3" and "4".
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
	[SerializeField] private Button  newGameButton;
   [SerializeField] private Button continueButton;
    [SerializeField] private Button rulesButton;
    [SerializeField] private Button optionsButton;
    [SerializeField] private Button moreGames;
    [SerializeField] private Button removeAds;

    void Awake()
	{
		newGameButton.onClick.AddListener(()=>
		{
			GameTypeManager.isNewGame = true;
			SceneLoader.SLoadScene("2");
        });

		
		// Continue can only be clicked when a saved game exists, so loading with the flag false
		// always has data to read.
		continueButton.interactable = Data.HasSavedGame();
		continueButton.onClick.AddListener(()=>
		{
			GameTypeManager.isNewGame = false;
			SceneLoader.SLoadScene("2");
		});

		rulesButton.onClick.AddListener(()=>
		{
			SceneLoader.SLoadScene("3");
		});

		optionsButton.onClick.AddListener(()=>
		{
			SceneLoader.SLoadScene("4");
		});



	}
}
