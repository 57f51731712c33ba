/*
 * Handler signatures; both return bool, and the request form also outputs a response.
 */
namespace velbevex.Signaler.Core
{
    public delegate bool MessageAction<S>(S signal);
    public delegate bool RequestAction<S, R>(S signal, out R response);
}
