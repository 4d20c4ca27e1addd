using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// Gives the tests' AppDomain an entry assembly, as the program has (UserController.LoginUser records its runtime and
    /// version): runs an empty program, built here, once in this domain.
    /// </summary>
    internal static class EntryAssembly
    {
        public static void Ensure(string folder)
        {
            if (Assembly.GetEntryAssembly() != null)
                return;
            var name = new AssemblyName("TALDAREN.TestProgram") { Version = new Version(1, 2, 3) };
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule(name.Name, name.Name + ".exe").DefineType("Program", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save(name.Name + ".exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(folder, name.Name + ".exe"));
        }
    }
}
