namespace QuaviNia.XTime.Company.Permissions;

public static class CompanyPermissions
{
    public const string ManageUnit = "Company.Admin.OrganizationUnits.ManageUnit";
    public const string ManageRoles = "Company.Admin.OrganizationUnits.ManageRoles";
    public const string ManageUsers = "Company.Admin.OrganizationUnits.ManageUsers";
}
