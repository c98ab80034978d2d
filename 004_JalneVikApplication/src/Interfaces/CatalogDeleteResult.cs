using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>Outcome of attempting to delete a catalog entry that may still be referenced.</summary>
public enum CatalogDeleteResult { Deleted, Deactivated }
