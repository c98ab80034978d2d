using System;
using System.Collections.Generic;

namespace JalneVik.Server;

/// <summary>
/// Decides whether a request may proceed without a valid <c>X-Session-Token</c>.
///
/// A machine whose public folder is configured arrives at the login screen having
/// never talked to the server, so it has no token. These are the requests that
/// screen makes before it can issue one.
///
/// The allow-list is deliberately small and specific. Everything that actually
/// manages the shop - catalogue, users, reports, imports, metadata backup - stays
/// behind authentication.
/// </summary>
internal static class AnonymousWrites
{
    /// <summary>
    /// Settings the login screen is allowed to read before anyone has
    /// signed in: Language, Business Type, Company Name, Company Logo Path.
    ///
    /// Only those - every other Settings key stays behind authentication.
    /// </summary>
    internal static readonly HashSet<string> PreLoginReadSettingKeys =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "App_Language",
            "Business_Type",
            "Company_Name",
            "Company_Logo_Path",
            // Deliberately NOT "Server_Mode" or "Public_Folder_Path": those decide
            // where writes go, so they are not readable with nobody logged in.
            //
            // This one only decides WHICH catalogue default set the server seeds, so
            // the marker stays readable.
            "Clothing_CatalogDefaultsSeeded",
        };

    /// <summary>GETs the login screen may make with no session.</summary>
    private static readonly HashSet<string> PreLoginGets =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "/api/network/status",      // ping the public folder
            "/api/auth/has-any-user",   // First Time ?
            "/api/auth/active-users",   // "Who is logged in" on a machine with no saved user
        };

    /// <summary>POSTs the login screen may make with no session.</summary>
    private static readonly HashSet<string> PreLoginPosts =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "/api/auth/login",
            "/api/auth/logout",                  // "sign out of this machine"
            "/api/user-preferences/for-user",    // "remember who logged in on this machine"
            "/api/settings",                     // Language / Business Type / company name
        };

    /// <summary>True when the request is allowed through without a session token.</summary>
    public static bool IsAllowed(Microsoft.AspNetCore.Http.HttpRequest request)
    {
        // The live channel is always allowed to connect.
        if (request.Path.StartsWithSegments("/hub"))
        {
            return true;
        }

        var path = (request.Path.Value ?? string.Empty).TrimEnd('/');

        if (Microsoft.AspNetCore.Http.HttpMethods.IsGet(request.Method) ||
            Microsoft.AspNetCore.Http.HttpMethods.IsHead(request.Method))
        {
            // Whether the machine is on the network, whether any user exists yet,
            // and who is active - all read before anyone has signed in.
            if (PreLoginGets.Contains(path))
            {
                return true;
            }

            // Only the keys above (Clothing_CatalogDefaultsSeeded is read by the
            // catalogue seeder, which runs before anyone has logged in).
            if (TryGetSingleSegmentAfter(path, "/api/settings/", out var settingKey))
            {
                return PreLoginReadSettingKeys.Contains(settingKey);
            }

            // Not secrets: branding, images and barcode lookups, one segment each.
            if (TryGetSingleSegmentAfter(path, "/api/branding/", out _))
            {
                return true;
            }

            if (TryGetSingleSegmentAfter(path, "/api/images/", out _))
            {
                return true;
            }

            if (TryGetSingleSegmentAfter(path, "/api/products/by-barcode/", out _))
            {
                return true;
            }

            return false;
        }

        // Only the login screen's own operations - not every POST.
        return Microsoft.AspNetCore.Http.HttpMethods.IsPost(request.Method) &&
               PreLoginPosts.Contains(path);
    }

    // Takes the single segment after a prefix such as "/api/settings/{key}" or
    // "/api/products/by-barcode/{code}" - a key, an id or a scanned barcode, never a path on disk.
    private static bool TryGetSingleSegmentAfter(string path, string prefix, out string decodedSegment)
    {
        decodedSegment = string.Empty;

        if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        var remainder = path[prefix.Length..];
        if (string.IsNullOrWhiteSpace(remainder) ||
            remainder.Contains('/') ||
            remainder.Contains('\\'))
        {
            return false;
        }

        decodedSegment = Uri.UnescapeDataString(remainder);
        return !string.IsNullOrWhiteSpace(decodedSegment) &&
               !decodedSegment.Contains('/') &&
               !decodedSegment.Contains('\\') &&
               !decodedSegment.Contains("..");
    }
}
