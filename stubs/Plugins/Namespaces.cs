// The tween and triangulation libraries are not here: two screens import their namespaces and use none
// of their types, so empty namespaces stand in for them.
namespace DG.Tweening { }
namespace Poly2Tri { }
