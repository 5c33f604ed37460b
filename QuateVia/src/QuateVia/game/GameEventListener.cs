/*
 * A handler called with one game event of type T.
 */
namespace QuateVia.game
{
    public delegate void GameEventListener<T>(T e);
}
