namespace JalneVik.Core.Constants;

/// <summary>
/// Names of the data folder and of the files in it that DatabaseWorkspace resolves.
/// </summary>
public static class AppPaths
{
    /// <summary>
    /// When this environment variable holds a folder, the databases and the config file live
    /// there instead of under the local application data folder.
    /// </summary>
    public const string DataFolderEnv = "JALNEVIK_DATA_DIR";

    public const string DataFolderName = "JalneVikBusiness";
    public const string ConfigFileName = "db-workspace.json";

    public const string SupermarketDatabaseFile = "JalneVikBusiness.db";
    public const string RestaurantDatabaseFile = "restaurant.db";
    public const string ClothingDatabaseFile = "clothing.db";
    public const string ServicesDatabaseFile = "services.db";
}
