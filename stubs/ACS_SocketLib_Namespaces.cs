// Stand-in: the namespaces of the ticket-box communication library that the files import and take no type from.
namespace ACS_SocketLib.Function { }
namespace ACS_SocketLib.Tble { }
