/*
 * Serves each public method of UserJson at POST /UserMaster/{method}. Reflection finds the method
 * and form fields fill its parameters by name. A DataTable result comes back as XML, a bool as
 * lowercase true or false, and anything else as plain text.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UserMaster;

// The start of MyTodayWebServices: POST /UserMaster/{method} calls that public method of a new UserJson,
// each parameter taken from the form field of the same name.
WebApplication app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/UserMaster/{method}", (string method, HttpRequest request) =>
{
    MethodInfo lMethod = typeof(UserJson).GetMethod(method);
    if (lMethod == null)
    {
        return Results.NotFound();
    }

    IFormCollection lForm = request.HasFormContentType ? request.Form : FormCollection.Empty;
    ParameterInfo[] laParams = lMethod.GetParameters();
    object[] laArgs = new object[laParams.Length];
    for (int i = 0; i < laParams.Length; i++)
    {
        Type lType = laParams[i].ParameterType;
        string lValue = lForm[laParams[i].Name].ToString();
        // An absent or empty field reads as "" here. A string parameter keeps it, while other
        // types get their default, so a missing vAdultStatus becomes 0 and a missing date becomes
        // DateTime.MinValue.
        if (lType == typeof(string))
            laArgs[i] = lValue;
        else if (lValue == string.Empty)
            laArgs[i] = Activator.CreateInstance(lType);
        else if (lType == typeof(DateTime))
            laArgs[i] = DateTime.ParseExact(lValue, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        else
            laArgs[i] = Convert.ChangeType(lValue, lType, CultureInfo.InvariantCulture);
    }

    object lResult = lMethod.Invoke(new UserJson(), laArgs);
    if (lResult is DataTable ldtResult)
    {
        // DataTable.WriteXml refuses an unnamed table, so the table takes the method name, which
        // then also names each row element.
        if (ldtResult.TableName == string.Empty)
            ldtResult.TableName = method;
        StringWriter lWriter = new StringWriter();
        ldtResult.WriteXml(lWriter);
        return Results.Text(lWriter.ToString(), "application/xml");
    }
    if (lResult is bool lFlag)
    {
        return Results.Text(lFlag ? "true" : "false");
    }
    return Results.Text(Convert.ToString(lResult));
});

app.Run();
