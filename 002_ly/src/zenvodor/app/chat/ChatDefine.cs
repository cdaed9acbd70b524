/*
 * Chat codes: negative ids for non-player senders, a text length limit of 75, and channel types 1
 * to 5.
 */
namespace zenvodor.app.chat
{
  public enum ChatSender
  {
    CS_SYSTEM = -1,
    CS_GM_SYSTEM = -2,
    CS_GAME_EVENT = -3,
  }

  public enum ChatTextLen
  {
    LIMIT_CHAT_TEXT_LENGTH = 75,
  }

  public enum ChatType
  {
    CT_WORLD = 1,
    CT_PRIVATE = 2,
    CT_GUILD = 3,
    CT_SYSTEM = 4,
    CT_TEAM = 5,
  }
}
