using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.evnetec.smartturns.state
{
	public class SceneLoaderState : StateMachineBehaviour
	{
		public string SceneName;
		public bool Force;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// it's only necessary to load the scene in the editor, in play mode it should already be loaded
			if (Force || (SceneManager.GetActiveScene().name != SceneName))
				SceneManager.LoadScene(SceneName);
		}
	}
}
