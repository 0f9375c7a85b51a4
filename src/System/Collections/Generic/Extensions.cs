// A namespace of the larger program that StateFlowComponent and StateStackComponent name in a
// using directive; nothing of it is called here.
namespace System.Collections.Generic.Extensions
{
}
