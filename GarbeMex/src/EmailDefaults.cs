using ZALRELIN.Common;

/// <summary>
/// The registration information the forms read: the licensed e-mail and code that the licence service accepted.
/// </summary>
public static class EmailDefaults
{
    /// <summary>
    /// Empty until a registration is accepted in this session or after smethod_32.
    /// </summary>
    private static string email = string.Empty;

    private static string code = string.Empty;

    /// <summary>Whether this copy is registered (the licence service's answer).</summary>
    public static bool smethod_3()
    {
        return LicenseService.IsRegistered();
    }

    public static string GetCurrentUserEmail()
    {
        return email;
    }

    public static string GetRegCode()
    {
        return code;
    }

    /// <summary>The id the key is activated with (this machine's id).</summary>
    public static string GetKeyId()
    {
        return AppHelpers.smethod_55();
    }

    /// <summary>Checks the key with the licence service ("WSProductReg.DoRegistration") and keeps it if accepted.</summary>
    public static bool smethod_31(string licensedEmail, string name, string regCode)
    {
        // The key is kept only when the service accepts it; on refusal the previously kept e-mail
        // and code stay.
        if (!WSProductReg.DoRegistration(licensedEmail, name, regCode))
        {
            return false;
        }
        email = licensedEmail;
        code = regCode;
        return true;
    }

    /// <summary>Forgets the kept registration (the activation was refused).</summary>
    public static void smethod_32()
    {
        email = string.Empty;
        code = string.Empty;
    }
}
