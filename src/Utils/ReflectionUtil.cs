using FenraLia.RuntimeInfo;
using System;
using System.Globalization;
using System.Reflection;

namespace FenraLia.Utils
{
  /// <summary>
  /// The reflection util.
  /// </summary>
  public class ReflectionUtil
  {
    #region Public methods
    /// <summary>
    /// The get assembly full name.
    /// </summary>
    /// <param name="assemblyName">
    /// The assembly name.
    /// </param>
    /// <param name="version">
    /// The version.
    /// </param>
    /// <returns>
    /// The <see cref="AssemblyName"/>.
    /// </returns>
    public static AssemblyName GetAssemblyFullName(string assemblyName, string version)
    {
      // A null or empty name or version returns null without enumerating the cache.
      if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(version))
      {
        // enumerate in GAC
        var assemblyEnum = AssemblyCache.CreateGACEnum();
        IAssemblyName nameRef;
        // A version string that cannot be parsed makes the Version constructor throw. The
        // exception is not caught here.
        var requiredVersion = new Version(version);
        // Enumeration goes on while GetNextAssembly returns 0. The first entry whose name matches
        // exactly (case-sensitive) and whose version is equal wins. Culture and public key token
        // are not compared.
        while (AssemblyCache.GetNextAssembly(assemblyEnum, out nameRef) == 0)
        {
          var name = GetAssemblyName(nameRef);
          if (name.Name == assemblyName && name.Version == requiredVersion)
          {
            return name;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// The load assembly.
    /// </summary>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="version">
    /// The version.
    /// </param>
    /// <returns>
    /// The <see cref="Assembly"/>.
    /// </returns>
    public static Assembly LoadAssembly(string name, string version)
    {
      if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(version))
      {
        try
        {
          // When no cache entry matches, fullName is null and Assembly.Load throws. The exception
          // is reported below and the method returns null.
          var fullName = GetAssemblyFullName(name, version);
          return Assembly.Load(fullName);
        }
        catch (Exception ex)
        {
          RuntimeExceptions.RaiseException(null, ex);
        }
      }

      return null;
    }

    /// <summary>
    /// The get assembly name.
    /// </summary>
    /// <param name="nameRef">
    /// The name ref.
    /// </param>
    /// <returns>
    /// The <see cref="AssemblyName"/>.
    /// </returns>
    public static AssemblyName GetAssemblyName(IAssemblyName nameRef)
    {
      if (nameRef != null)
      {
        // The name is set before the try block, so a failed version, culture or token read still
        // returns an AssemblyName carrying the name. The message below also uses that name.
        var name = new AssemblyName { Name = AssemblyCache.GetName(nameRef) };

        try
        {
          name.Version = AssemblyCache.GetVersion(nameRef);
          name.CultureInfo = AssemblyCache.GetCulture(nameRef);
          // The reads run in order. If the version read fails, culture and token stay unset.
          name.SetPublicKeyToken(AssemblyCache.GetPublicKeyToken(nameRef));
        }
        catch (Exception)
        {
          RuntimeExceptions.RaiseMessage(
            null, "ReflectionUtil: Assembly searching. Assembly " + name.Name + " has invalid version's parameters .");
        }

        return name;
      }

      return null;
    }

    /// <summary>
    /// The fill property.
    /// </summary>
    /// <param name="instance">
    /// The instance.
    /// </param>
    /// <param name="instanceType">
    /// The instance type.
    /// </param>
    /// <param name="propertyName">
    /// The property name.
    /// </param>
    /// <param name="value">
    /// The value.
    /// </param>
    public static void FillProperty(object instance, Type instanceType, string propertyName, object value)
    {
      if (instance != null && !string.IsNullOrEmpty(propertyName) && instanceType != null)
      {
        // The property must be declared with exactly the runtime type of value. Otherwise nothing
        // is set and no error is raised.
        var property = instanceType.GetProperty(propertyName, value.GetType());

        if (property != null)
        {
          property.SetValue(instance, value, null);
        }
      }
    }

    /// <summary>
    /// The execute method.
    /// </summary>
    /// <param name="instance">
    /// The instance.
    /// </param>
    /// <param name="instanceType">
    /// The instance type.
    /// </param>
    /// <param name="methodName">
    /// The method name.
    /// </param>
    /// <param name="args">
    /// The args.
    /// </param>
    /// <returns>
    /// The <see cref="object"/>.
    /// </returns>
    public static object ExecuteMethod(object instance, Type instanceType, string methodName, params object[] args)
    {
      if (instance != null && instanceType != null && !string.IsNullOrEmpty(methodName))
      {
        // The overload is looked up from the runtime types of the arguments, not from the types
        // they are declared as.
        var types = args != null ? new Type[args.Length] : new Type[0];

        if (args != null)
        {
          for (var i = 0; i < args.Length; i++)
          {
            types[i] = args[i].GetType();
          }
        }

        var method = instanceType.GetMethod(methodName, types);

        if (method != null)
        {
          // MethodInfo.Invoke returns null for a void method. That is the same result as "method
          // not found", so callers cannot tell the two apart.
          return method.Invoke(instance, args);
        }
      }

      return null;
    }

    /// <summary>
    /// The get bool property.
    /// </summary>
    /// <param name="instance">
    /// The instance.
    /// </param>
    /// <param name="instanceType">
    /// The instance type.
    /// </param>
    /// <param name="propertyName">
    /// The property name.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public static bool GetBoolProperty(object instance, Type instanceType, string propertyName)
    {
      if (!string.IsNullOrEmpty(propertyName) && instance != null && instanceType != null)
      {
        var property = instanceType.GetProperty(propertyName);
        if (property != null)
        {
          var value = property.GetValue(instance, null);

          bool boolValue;
          // The value is parsed from its ToString text. Only "true" or "false" (any case,
          // surrounding spaces allowed) give a result; anything else gives false.
          if (value != null && Boolean.TryParse(value.ToString(), out boolValue))
            return boolValue;
        }
      }

      return false;
    }
    #endregion
  }
}
