/*
 * Integration tests that drive the HTTP API through an in-process host and check status codes and
 * JSON results. Each request names its caller in the X-User header through As, and
 * ConfigureWebHost seeds extra roles and users through configuration. The helpers create units and
 * recover their ids from the list route, attach roles or members, and render a tree's top level as
 * name/childCount pairs.
 */
using static System.Net.HttpStatusCode;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace QuaviNia.XTime.Company.Tests;

/// <summary>A host per test; bob holds role staff (AbpIdentity.Users, ManageUnit), carol no role.</summary>
public class ApiTests : WebApplicationFactory<Program>
{
    const string Unit = "api/admin/organization-unit/", Users = "api/company/admin/users/";
    const string AdminRole = "3a1f0000-0000-0000-0000-000000000001", Admin = "3a1f0000-0000-0000-0000-000000000002";
    const string Staff = "3a1f0000-0000-0000-0000-0000000000a1", Bob = "3a1f0000-0000-0000-0000-0000000000b1",
        Carol = "3a1f0000-0000-0000-0000-0000000000c1";

    [Fact]
    public async Task Sample_shows_the_caller()
    {
        // Without the header the caller is anonymous: the open sample route answers with a null
        // userName, the authorized one with 401.
        Assert.Equal(JsonValueKind.Null, (await Get("api/Company/sample", null)).GetProperty("userName").ValueKind);
        Assert.Equal(Unauthorized, (await As(null).GetAsync("api/Company/sample/authorized")).StatusCode);
        Assert.Equal("admin", (await Get("api/Company/sample/authorized")).GetProperty("userName").GetString());
    }

    [Fact]
    public async Task Units_are_created_read_renamed_and_deleted()
    {
        var a = await Create("A");
        await Create("B", a);
        var renamed = await (await As().PutAsJsonAsync(Unit + a, new { displayName = "A2" })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("A2", renamed.GetProperty("displayName").GetString());
        // [Required] rejects the empty name, so the model-state check answers 400.
        Assert.Equal(BadRequest, (await As().PostAsJsonAsync(Unit, new { displayName = "" })).StatusCode);
        (await As().DeleteAsync(Unit + a)).EnsureSuccessStatusCode();
        // Deleting A also removes B, which lies in A's subtree, so the list is empty.
        Assert.Equal(0, (await Get(Unit + "list")).GetArrayLength());
        Assert.Equal(NotFound, (await As().GetAsync(Unit + a)).StatusCode);
    }

    [Fact]
    public async Task Units_are_paged_and_nested()
    {
        await Create("B", await Create("A"));
        await Create("C");
        var page = await Get(Unit + "page?SkipCount=1&MaxResultCount=1");
        Assert.Equal(3, page.GetProperty("totalCount").GetInt32());
        // By code the units are A 00001, B 00001.00001 and C 00002, so skipping one and taking one
        // gives B.
        Assert.Equal("B", page.GetProperty("items").EnumerateArray().Single().GetProperty("displayName").GetString());
        Assert.Equal("A/1,C/0", Roots(await Get(Unit + "tree-list")));
    }

    [Fact]
    public async Task Moved_subtree_codes_follow()
    {
        var b = await Create("B", await Create("A"));
        var c = await Create("C", b);
        (await As().PutAsync($"{Unit}parent/{b}?parentId={await Create("D")}", null)).EnsureSuccessStatusCode();
        // D is created as 00002 and B moves under it as 00002.00001, so C keeps its tail and
        // becomes 00002.00001.00001.
        Assert.Equal("00002.00001.00001", await Code(c));
        (await As().PutAsync($"{Unit}parent/{b}", null)).EnsureSuccessStatusCode();
        // With no parentId, B moves to the root after A and D and takes 00003, and C follows as
        // 00003.00001.
        Assert.Equal("00003.00001", await Code(c));
    }

    [Theory]
    [InlineData("roles", AdminRole, Staff, "name")]
    [InlineData("users", Admin, Bob, "userName")]
    public async Task Unit_roles_and_members(string kind, string kept, string removed, string name)
    {
        var a = await Create("A");
        await Add(kind, a, kept, removed);
        (await As().DeleteAsync($"{Unit}{kind}/{a}?{kind[..^1]}Id={removed}")).EnsureSuccessStatusCode();
        var page = await Get($"{Unit}{kind}-page?Id={a}");
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
        Assert.Equal("admin", page.GetProperty("items")[0].GetProperty(name).GetString());
        // Bob's staff permissions do not cover the page route, and the 403 comes before the absent
        // Id query parameter is read.
        Assert.Equal(Forbidden, (await As("bob").GetAsync($"{Unit}{kind}-page")).StatusCode);
    }

    [Fact]
    public async Task Organization_users_list_spans_own_and_role_units_and_below()
    {
        await Add("users", await Create("X"), Bob);
        var y = await Create("Y");
        await Add("roles", y, Staff);
        await Add("users", y, Bob);
        await Add("users", await Create("Y1", y), Admin);
        await Add("users", await Create("Z"), Carol);
        var users = await Get(Users + "organization-users-list", "bob");
        // Carol sits in Z, which bob reaches neither as a member nor through the staff role, while
        // admin comes in from Y1 below Y.
        Assert.Equal(["admin", "bob"], users.EnumerateArray().Select(u => u.GetProperty("userName").GetString()).Order());
    }

    [Fact]
    public async Task My_organization_tree()
    {
        var x = await Create("X");
        await Create("X1", x);
        await Add("users", x, Bob);
        await Add("users", await Create("Z1", await Create("Z")), Bob);
        // X shows its child X1 and Z1 is a root because bob is not in Z; carol belongs to no unit,
        // so her tree is empty.
        Assert.Equal("X/1,Z1/0", Roots(await Get(Users + "my-organization", "bob")));
        Assert.Equal(0, (await Get(Users + "my-organization", "carol")).GetArrayLength());
    }

    [Theory]
    [InlineData("GET", Unit + "list")]
    [InlineData("POST", Unit + "roles")]
    [InlineData("GET", Unit + "users-page")]
    [InlineData("GET", Users + "organization-users-list")]
    public async Task Admin_routes_need_their_permission(string method, string url)
    {
        // Carol is signed in but lacks the permission, giving 403; with no header the caller is
        // anonymous, giving 401.
        Assert.Equal(Forbidden, (await As("carol").SendAsync(new(new(method), url))).StatusCode);
        Assert.Equal(Unauthorized, (await As(null).SendAsync(new(new(method), url))).StatusCode);
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Each space-separated key=value goes under the Identity section, such as
        // Identity:Users:1:UserName set to bob, so values must hold no space or "=". Index 0 of
        // Roles and of Users is left to the host's configuration, where the tests expect admin.
        foreach (var setting in ($"Roles:1:Id={Staff} Roles:1:Name=staff Roles:1:Permissions:0=AbpIdentity.Users Roles:1:Permissions:1=Company.Admin.OrganizationUnits.ManageUnit Users:1:Id={Bob} " +
            $"Users:1:UserName=bob Users:1:Roles:0=staff Users:2:Id={Carol} Users:2:UserName=carol").Split())
            builder.UseSetting("Identity:" + setting.Split('=')[0], setting.Split('=')[1]);
    }

    HttpClient As(string user = "admin")
    {
        // Every call gets a new client on the same host; a null user sends no X-User header.
        var client = CreateClient();
        if (user != null)
            client.DefaultRequestHeaders.Add("X-User", user);
        return client;
    }

    async Task<JsonElement> Get(string url, string user = "admin") => await As(user).GetFromJsonAsync<JsonElement>(url);

    async Task<string> Create(string name, string parentId = null)
    {
        (await As().PostAsJsonAsync(Unit, new { displayName = name, parentId })).EnsureSuccessStatusCode();
        // The id is found by display name, so names must be unique within a test or Single throws.
        return (await Get(Unit + "list")).EnumerateArray().Single(u => u.GetProperty("displayName").GetString() == name).GetProperty("id").GetString();
    }

    async Task<string> Code(string id) => (await Get(Unit + id)).GetProperty("code").GetString();

    /// <summary>
    /// The body key follows kind: "roles" gives roleIds and "users" gives userIds.
    /// </summary>
    async Task Add(string kind, string unit, params string[] ids) => (await As().PostAsJsonAsync(Unit + kind,
        new Dictionary<string, object> { ["organizationUnitId"] = unit, [kind[..^1] + "Ids"] = ids })).EnsureSuccessStatusCode();

    /// <summary>
    /// JsonElement.ToString of a string value gives its text without quotes, so a root X with one
    /// child renders as X/1.
    /// </summary>
    static string Roots(JsonElement tree) =>
        string.Join(",", tree.EnumerateArray().Select(n => $"{n.GetProperty("displayName")}/{n.GetProperty("children").GetArrayLength()}"));
}
