// Stand-in for the ModuleWeaver of ReactiveUI.Fody (package not served): rewrites each
// [Reactive] auto-property setter to this.RaiseAndSetIfChanged(ref <backing field>, value, "Name").

using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    /// <summary>
    /// Only [Reactive] auto-properties are woven here. ReactiveUI.Fody also weaves properties
    /// marked with [ObservableAsProperty] and [ReactiveDependency].
    /// </summary>
    public override void Execute()
    {
        MethodReference raiseAndSet = null;

        foreach (var type in ModuleDefinition.GetTypes())
        {
            foreach (var property in type.Properties)
            {
                if (!property.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName))
                    continue;

                var field = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (property.SetMethod == null || field == null)
                {
                    WriteError($"[Reactive] needs an auto-property with a setter: {type.FullName}.{property.Name}", property.GetMethod);
                    continue;
                }

                if (!IsReactiveObject(type))
                {
                    WriteError($"[Reactive] needs a class that implements ReactiveUI.IReactiveObject: {type.FullName}.{property.Name}", property.GetMethod);
                    continue;
                }

                raiseAndSet ??= FindRaiseAndSetIfChanged();

                // For a generic class the field is taken through the generic instance type.
                TypeReference owner = type;
                FieldReference fieldRef = field;
                if (type.HasGenericParameters)
                {
                    var instance = new GenericInstanceType(type);
                    foreach (var parameter in type.GenericParameters)
                        instance.GenericArguments.Add(parameter);
                    owner = instance;
                    fieldRef = new FieldReference(field.Name, field.FieldType, instance);
                }

                var call = new GenericInstanceMethod(raiseAndSet);
                call.GenericArguments.Add(owner);
                call.GenericArguments.Add(property.PropertyType);

                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                body.ExceptionHandlers.Clear();
                body.Variables.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, fieldRef);
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, call);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                body.OptimizeMacros();
            }
        }
    }

    static bool IsReactiveObject(TypeDefinition type)
    {
        for (var current = type; current != null; current = current.BaseType?.Resolve())
            if (current.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                return true;
        return false;
    }

    MethodReference FindRaiseAndSetIfChanged()
    {
        var reactiveUi = ModuleDefinition.AssemblyReferences.FirstOrDefault(a => a.Name == "ReactiveUI")
                         ?? throw new WeavingException("[Reactive] is used but the assembly does not reference ReactiveUI");
        var extensions = ModuleDefinition.AssemblyResolver.Resolve(reactiveUi).MainModule
                                         .GetType("ReactiveUI.IReactiveObjectExtensions");
        var method = extensions.Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);
        return ModuleDefinition.ImportReference(method);
    }

    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();

    public override bool ShouldCleanReference => false;
}
