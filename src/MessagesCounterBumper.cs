/*
 * Refreshes messages on start and, each time the watched menu object turns active, bumps the
 * message manager and refreshes again.
 */
using UnityEngine;

public class MessagesCounterBumper : MonoBehaviour
{
  public GameObject menuState;
  private bool prevWasActive;

  private void Start()
  {
    this.prevWasActive = false;
    MessagesManager.Instance.RefreshMessages();
  }

  private void Update()
  {
    if (!this.prevWasActive && this.menuState.activeInHierarchy)
    {
      MessagesManager.Instance.Bump();
      MessagesManager.Instance.RefreshMessages();
    }
    // Storing the state each frame makes the bump fire only on the inactive-to-active change.
    this.prevWasActive = this.menuState.activeInHierarchy;
  }
}
