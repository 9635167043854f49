/*
 * Empty type that serves as the key of the company localization resource.
 */
namespace QuaviNia.XTime.Company.Localization;

public class CompanyResource;
