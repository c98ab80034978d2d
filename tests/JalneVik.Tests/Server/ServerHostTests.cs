using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using JalneVik.Server;
using JalneVik.Tests.Infrastructure;
using Xunit;

namespace JalneVik.Tests.Server;

[Collection(DataFolderCollection.Name)]
public class ServerHostTests(HostOnLoopback host) : IClassFixture<HostOnLoopback>
{
    [Fact]
    public async Task Health_answers_without_a_key()
    {
        using var http = host.Client(key: null);
        var health = await http.GetFromJsonAsync<JsonElement>("/health");
        Assert.Equal("ok", health.GetProperty("status").GetString());
    }

    [Fact]
    public async Task A_wrong_key_is_refused()
    {
        using var http = host.Client(key: "WRONG000");
        var reply = await http.GetAsync("/api/categories");
        Assert.Equal(HttpStatusCode.Unauthorized, reply.StatusCode);
    }

    [Fact]
    public async Task A_call_without_a_session_is_refused_with_the_codes_message()
    {
        using var http = host.Client();
        var reply = await http.GetAsync("/api/categories");
        Assert.Equal(HttpStatusCode.Forbidden, reply.StatusCode);
        Assert.Equal("Network_SignInAgain", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }

    [Fact]
    public async Task Discovery_answers_a_probe_on_the_listen_address_with_the_http_port()
    {
        NetworkDiscoveryResponder.Start(host.Port, "127.0.0.1");
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var probe = Encoding.UTF8.GetBytes("JALNEVIK_DISCOVER_V1");
        await udp.SendAsync(probe, probe.Length, new IPEndPoint(IPAddress.Loopback, NetworkDiscoveryResponder.DiscoveryPort));
        var reply = await udp.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(host.Port, JsonDocument.Parse(reply.Buffer).RootElement.GetProperty("HttpPort").GetInt32());
    }
}

/// <summary>Its own host: the address it blocks stays blocked for this host's life.</summary>
[Collection(DataFolderCollection.Name)]
public class ServerKeyLimitTests(HostOnLoopback host) : IClassFixture<HostOnLoopback>
{
    [Fact]
    public async Task An_address_that_keeps_sending_wrong_keys_is_blocked_even_with_the_right_key()
    {
        using var wrong = host.Client(key: "WRONG000");
        for (var i = 0; i < 10; i++)
            Assert.Equal(HttpStatusCode.Unauthorized, (await wrong.GetAsync("/api/network/status")).StatusCode);

        using var right = host.Client();
        var reply = await right.GetAsync("/api/network/status");
        Assert.Equal(HttpStatusCode.TooManyRequests, reply.StatusCode);
        Assert.Equal("Network_TooManyWrongKeys", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }
}
