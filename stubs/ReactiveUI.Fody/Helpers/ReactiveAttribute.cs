// Stand-in for ReactiveUI.Fody.Helpers.ReactiveAttribute (package ReactiveUI.Fody, not served).
// The weaver in ../Weaver rewrites the setter of each auto-property that carries it.

using System;

namespace ReactiveUI.Fody.Helpers;

/// <summary>
/// Marks an auto-property of a ReactiveObject whose setter raises PropertyChanged
/// (through RaiseAndSetIfChanged) once the ReactiveUI weaver has run.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ReactiveAttribute : Attribute
{
}
