/*
 * Loader step that loads the configured scene with fade-out turned off, then yields one frame
 * before finishing.
 */
using System.Collections;
using UnityEngine;

namespace ValbeLia.Loading
{
    [CreateAssetMenu(fileName = "LoadScene", menuName = "ValbeLia/Loader/LoadScene")]
    public class LoadScene : LoaderCommandBase
    {
        public SceneManager.Scenes Scene;

        public override IEnumerator Execute()
        {
            SceneManager.IsFadeOutEnabled = false;
            SceneManager.LoadScene(Scene, true);
            yield return null;
        }
    }
}
