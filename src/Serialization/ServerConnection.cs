/*
 * Serializable type carried by a recent-project entry through XML and JSON round trips.
 */
using System;

namespace Lormezo.Core.Serialization
{
    [Serializable]
    public class ServerConnection
    {
    }
}
