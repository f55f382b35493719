// KapiNode is the other name of EvvolorNode: the code uses both for the same node class.
global using KapiNode = EvvolorNode;

// The namespace of the node's other name, still imported by some files (using Kapi;).
namespace Kapi
{
}
