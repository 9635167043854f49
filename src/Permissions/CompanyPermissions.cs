/*
 * Static class with no members, holding no permission names.
 */
namespace QuaviNia.XTime.Company.Permissions;

public static class CompanyPermissions;
