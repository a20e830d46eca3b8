/*
 * Shows the tutorial named by TutorialID, either from Start when TriggerOnAwake is set or whenever
 * ShowTutorial is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.evnetec.smartturns.tutorial
{
	public class TutorialTrigger : MonoBehaviour
	{
		public bool TriggerOnAwake;
		public string TutorialID;

		void Start()
		{
			if (TriggerOnAwake) {
				ShowTutorial();
			}
		}
		
		public void ShowTutorial() {
			Tutorial.Show(TutorialID);
		}
	}
}
