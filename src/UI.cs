using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// UI singleton holding the tutorial prompts, its children "SuperJumpLoad",
    /// "SuperJumpRelease" and "HighNormalJump".
    /// </summary>
    public class UI : MonoBehaviour
    {
        public static UI Instance { get; private set; }

        public Prompts Prompts { get; private set; }

        private void Awake()
        {
            Instance = this;
            Prompts = new Prompts(transform);
        }
    }

    /// <summary>
    /// Each prompt is hidden once the player has used its move.
    /// </summary>
    public class Prompts
    {
        private readonly Transform _prompts;

        public Prompts(Transform prompts)
        {
            _prompts = prompts;
        }

        public void SuperJumpLoadUsed()
        {
            Hide("SuperJumpLoad");
        }

        public void SuperJumpReleaseUsed()
        {
            Hide("SuperJumpRelease");
        }

        public void HighNormalJumpUsed()
        {
            Hide("HighNormalJump");
        }

        private void Hide(string prompt)
        {
            _prompts.Find(prompt).gameObject.SetActive(false);
        }
    }
}
