// Stand-in: the Boo and UnityScript namespaces the decompiled game imports (`using Boo; using UnityScript;`).
namespace Boo.Lang { public class Builtins { } }
namespace UnityScript { class Namespace { } }
