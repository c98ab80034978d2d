// Stand-ins for the smaller hidden-string classes the first commit calls (JalneVikRuntime, SL, A.F,
// A.f): text members return the empty string; nothing is decoded and no text is held here. A.F and
// A.f are the hidden HTTP helpers of the terminal clients: plain JSON calls on the given client.
using System.Net.Http.Json;
using System.Text.Json;

public static class JalneVikRuntime
{
    public static string _() => string.Empty;
    public static string __() => string.Empty;
}

public static class SL
{
    public static string L(string key) => string.Empty;
}

namespace A
{
    public static class f
    {
        public static JsonSerializerOptions A { get; } = new(JsonSerializerDefaults.Web);
    }

    public static class F
    {
        public static async Task<T> A<T>(HttpClient http, string url)
        {
            var response = await http.GetAsync(url);
            await A(response);
            return (await response.Content.ReadFromJsonAsync<T>(f.A))!;
        }

        public static Task A(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return Task.CompletedTask;
        }
    }
}
