/*
 * Shows a message row as closed or opened by swapping two sprites, and can move its five visual
 * parts into a list item.
 */
using UnityEngine;

public class MessageBar : MonoBehaviour
{
  public UIButton msgClosedSprite;
  public UIButton msgOpenedSprite;
  public UIButton msgWhiteSticker;
  public SpriteText msgHeaderText;
  public SpriteText msgDateText;

  public void SetOpened(bool opened)
  {
    this.msgClosedSprite.gameObject.SetActive(!opened);
    this.msgOpenedSprite.gameObject.SetActive(opened);
  }

  public void SetContainer(UIListItemContainer container)
  {
    // Once moved, the parts are laid out and scrolled by the list item container.
    container.AddChild(this.msgClosedSprite.gameObject);
    container.AddChild(this.msgOpenedSprite.gameObject);
    container.AddChild(this.msgWhiteSticker.gameObject);
    container.AddChild(this.msgHeaderText.gameObject);
    container.AddChild(this.msgDateText.gameObject);
  }
}
