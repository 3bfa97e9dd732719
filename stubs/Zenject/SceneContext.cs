// Stand-in for Zenject's SceneContext: builds the scene's container before any other Awake.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>
    /// Runs the installers on its own GameObject, injects every MonoBehaviour of the active scene
    /// (inactive ones too; a GameObject with installers of its own gets a child container), then makes
    /// the NonLazy singles and calls every IInitializable.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    public class SceneContext : MonoBehaviour
    {
        /// <summary>The context of the scene loaded last.</summary>
        public static SceneContext Current { get; private set; }

        public DiContainer Container { get; private set; }

        void Awake()
        {
            Current = this;
            Container = new DiContainer();
            Container.install(GetComponents<MonoInstaller>(), Container);
            var opened = new List<DiContainer> { Container };
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                Container.injectTree(root, opened);
            }
            opened.ForEach(c => c.resolveRoots());
        }

        void OnDestroy()
        {
            if (Current == this)
            {
                Current = null;
            }
        }
    }
}
