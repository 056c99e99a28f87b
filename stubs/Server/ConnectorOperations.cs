// Stands in for the workflow server and the sign-in service: the work the connector tasks in data/connectors.json do.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Engine.Parser;

namespace Server;

/// <summary>
/// A task that cannot do its work with the arguments it got; answered as an error body.
/// </summary>
public sealed class ConnectorFailure(string message) : Exception(message);

/// <summary>
/// Each operation reads its flowdata arguments by name and answers named results.
/// </summary>
public sealed class ConnectorOperations(ServerData data)
{
    private static readonly (string, FieldType)[] LineColumns =
        [("product", FieldType.String), ("quantity", FieldType.Numeric), ("price", FieldType.Numeric), ("amount", FieldType.Numeric)];

    private static readonly (string, FieldType)[] ProductColumns = [("name", FieldType.String), ("price", FieldType.Numeric), ("stock", FieldType.Numeric)];

    private readonly ConcurrentQueue<string> _orders = new();

    public Dictionary<string, object?> Run(string operation, IReadOnlyDictionary<string, object?> arguments, User? signedIn) => operation switch
    {
        "lookupCustomer" => LookupCustomer(Text(arguments, "number")),
        "addOrderLine" => new() { ["lines"] = AddOrderLine(Lines(arguments), Text(arguments, "product"), Number(arguments, "quantity")) },
        "computeTotal" => new() { ["total"] = Lines(arguments).Sum(line => (decimal)line[3]!) },
        "stockLevel" => new() { ["stock"] = (decimal)Product(Text(arguments, "product"))["stock"]! },
        "openVisits" => new() { ["visits"] = OpenVisits() },
        "listProducts" => new() { ["products"] = new FlowTable(ProductColumns, data.Products.OfType<JsonObject>()
            .Select(product => new object?[] { (string?)product["name"], (decimal)product["price"]!, (decimal)product["stock"]! }).ToList()) },
        "submitOrder" => SubmitOrder(Text(arguments, "customer"), Lines(arguments), signedIn!),
        "sendInvoice" => new() { ["invoice"] = "I-" + Text(arguments, "order"), ["sentBy"] = signedIn!.Name },
        _ => throw new ConnectorFailure($"The task operation '{operation}' is unknown."),
    };

    private Dictionary<string, object?> LookupCustomer(string number)
    {
        var customer = data.Customers.OfType<JsonObject>().FirstOrDefault(entry => entry["number"]!.ToString() == number);
        return new()
        {
            ["found"] = customer is not null,
            ["customer"] = customer is null ? null : new Dictionary<string, object?>
            {
                ["number"] = (decimal)customer["number"]!,
                ["name"] = (string?)customer["name"],
                ["city"] = (string?)customer["city"],
                ["email"] = (string?)customer["email"],
            },
        };
    }

    private FlowTable AddOrderLine(List<object?[]> lines, string product, decimal quantity)
    {
        if (quantity <= 0)
            throw new ConnectorFailure("The quantity must be above zero.");
        var price = (decimal)Product(product)["price"]!;
        lines.Add([product, quantity, price, quantity * price]);
        return new FlowTable(LineColumns, lines);
    }

    private List<object?> OpenVisits() => data.Customers.OfType<JsonObject>()
        .Where(customer => customer["visitDue"] is not null)
        .Select(customer => (object?)new Dictionary<string, object?>
        {
            ["id"] = $"visit-{customer["number"]}",
            ["customer"] = (string?)customer["name"],
            ["city"] = (string?)customer["city"],
            ["due"] = DateTimeOffset.Parse((string)customer["visitDue"]!),
            ["urgent"] = (bool?)customer["urgent"] ?? false,
        })
        .ToList();

    private Dictionary<string, object?> SubmitOrder(string customer, List<object?[]> lines, User user)
    {
        if (lines.Count == 0)
            throw new ConnectorFailure("An order needs at least one line.");
        LookupCustomer(customer).TryGetValue("customer", out var found);
        if (found is null)
            throw new ConnectorFailure($"There is no customer {customer}.");
        var orderNumber = $"O-{customer}-{_orders.Count + 1:D4}";
        _orders.Enqueue(orderNumber);
        return new() { ["orderNumber"] = orderNumber, ["submittedBy"] = user.Name, ["total"] = lines.Sum(line => (decimal)line[3]!) };
    }

    private JsonObject Product(string name) =>
        data.Products.OfType<JsonObject>().FirstOrDefault(product => string.Equals((string?)product["name"], name, StringComparison.OrdinalIgnoreCase))
        ?? throw new ConnectorFailure($"There is no product '{name}'.");

    private static object? Argument(IReadOnlyDictionary<string, object?> arguments, string name) =>
        arguments.TryGetValue(name, out var value) && value is not null ? value : throw new ConnectorFailure($"The argument '{name}' is missing.");

    private static string Text(IReadOnlyDictionary<string, object?> arguments, string name) => Argument(arguments, name) switch
    {
        decimal number => number.ToString(System.Globalization.CultureInfo.InvariantCulture),
        var value => value!.ToString()!,
    };

    private static decimal Number(IReadOnlyDictionary<string, object?> arguments, string name) =>
        Argument(arguments, name) as decimal? ?? throw new ConnectorFailure($"The argument '{name}' must be a number.");

    /// <summary>
    /// Order lines come as a sequence of records (or a table read as one); a missing price is the product's.
    /// </summary>
    private List<object?[]> Lines(IReadOnlyDictionary<string, object?> arguments) => !arguments.TryGetValue("lines", out var value) || value is null
        ? []
        : value is List<object?> rows
            ? rows.OfType<Dictionary<string, object?>>().Select(row =>
            {
                var product = row.GetValueOrDefault("product") as string ?? throw new ConnectorFailure("An order line has no product.");
                var quantity = row.GetValueOrDefault("quantity") as decimal? ?? 1;
                var price = row.GetValueOrDefault("price") as decimal? ?? (decimal)Product(product)["price"]!;
                return new object?[] { product, quantity, price, quantity * price };
            }).ToList()
            : throw new ConnectorFailure("The argument 'lines' must be a list of order lines.");
}
