/*
 * Asset that holds the tutorial entries. IndexOf returns the index of the first entry whose ID
 * equals the argument under ordinal string comparison, or -1 if no entry matches.
 */
using UnityEngine;


namespace com.evnetec.infra.tutorial.data {
  [CreateAssetMenu(fileName = "Tutorials", menuName = "Torritec Games/Tutorials", order = 1)]
  public class TutorialDataList : ScriptableObject {

    public TutorialData[] Data;

    public int IndexOf(string title) {
      for (int i = 0; i < Data.Length; ++i) {
        if (Data[i].ID == title) {
          return i;
        }
      }

      return -1;
    }

  }
}
