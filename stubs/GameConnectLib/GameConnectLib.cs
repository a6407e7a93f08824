// Stand-in for GameConnectLib, a connectivity library that the avatar track screen imports without
// using anything from it. A small replacement written from the callers: one empty type, so that
// `using GameConnectLib;` compiles.
namespace GameConnectLib
{
    public static class GameConnectLibPlaceholder { }
}
