/*
 * Holds inspector-assigned references to the title, controller-input and per-player score UI
 * objects. It offers two actions: playing the title button's Pressed animation state, and showing
 * a player's score pips. PlayerScore shows one pip per point, up to four, and turns on that
 * player's winner object once the count reaches four. Start and Update are empty, so everything
 * here depends on the assigned references.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{

		public GameObject titleScreen;
		public GameObject controllerInputScreen;
		public GameObject readyStart;
		public GameObject pressStart;
		public Button titleScreenButton;

		public GameObject player1WaitImage;
		public GameObject player2WaitImage;
		public GameObject player1Score;
		public GameObject player2Score;
		public GameObject player1Winner;
		public GameObject player2Winner;
		public GameObject player3WaitImage;
		public GameObject player4WaitImage;
		public GameObject player3Score;
		public GameObject player4Score;
		public GameObject player3Winner;
		public GameObject player4Winner;

		public GameObject player1Score1;
		public GameObject player1Score2;
		public GameObject player1Score3;
		public GameObject player1Score4;
		public GameObject player2Score1;
		public GameObject player2Score2;
		public GameObject player2Score3;
		public GameObject player2Score4;
		public GameObject player3Score1;
		public GameObject player3Score2;
		public GameObject player3Score3;
		public GameObject player3Score4;
		public GameObject player4Score1;
		public GameObject player4Score2;
		public GameObject player4Score3;
		public GameObject player4Score4;

		void Start ()
		{
		}

		void Update ()
		{
		}

		public void PressTitleButton ()
		{
				// Animator.Play jumps straight to the state named Pressed; it does not invoke the
				// button's click handlers.
				titleScreenButton.animator.Play ("Pressed");
		}

		/// <summary>
		/// player is zero-based, from 0 to 3, and any other value matches no case and changes
		/// nothing. Example: player 0 with count 2 shows player1Score1 and player1Score2 and hides
		/// Score3, Score4 and the winner. A count of zero or less hides all of them.
		/// </summary>
		public void PlayerScore (int player, int count)
		{
		switch (player) {
		case 0:
			{
				player1Score1.SetActive(count > 0);
				player1Score2.SetActive(count > 1);
				player1Score3.SetActive(count > 2);
				player1Score4.SetActive(count > 3);
				// The winner object uses the same threshold as the fourth pip, so it appears
				// exactly when count reaches 4.
				player1Winner.SetActive(count > 3);
			}
				break;
		case 1:
			{
				player2Score1.SetActive(count > 0);
				player2Score2.SetActive(count > 1);
				player2Score3.SetActive(count > 2);
				player2Score4.SetActive(count > 3);
				player2Winner.SetActive(count > 3);
			}
			break;
		case 2:
			{
				player3Score1.SetActive(count > 0);
				player3Score2.SetActive(count > 1);
				player3Score3.SetActive(count > 2);
				player3Score4.SetActive(count > 3);
				player3Winner.SetActive(count > 3);
			}
			break;
		case 3:
			{
				player4Score1.SetActive(count > 0);
				player4Score2.SetActive(count > 1);
				player4Score3.SetActive(count > 2);
				player4Score4.SetActive(count > 3);
				player4Winner.SetActive(count > 3);
			}
			break;
			}
		}
}
