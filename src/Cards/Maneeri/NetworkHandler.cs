/*
 * Declares an empty Mirror NetworkBehaviour with no members.
 */
using Mirror;

public class NetworkHandler : NetworkBehaviour
{
    
}
