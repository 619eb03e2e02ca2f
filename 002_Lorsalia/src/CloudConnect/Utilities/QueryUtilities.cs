/*
 * Builds the text and positional parameters for a GigaSpaces SqlQuery from constraints added one
 * at a time, plus a plain record of database facts. QueryBuilder keeps a condition string and a
 * parameter list in step: each constraint method appends its text, joined by " and ", and pushes
 * its values in the order its "?" placeholders appear. QueryString then adds a row cap and an
 * optional order-by clause. BuildQuery binds the parameters by 1-based position into the query.
 * QueryBuilder<T> fixes the result type and adds chaining calls, while DatabaseInformation is
 * filled by GetDatabaseInformation from the first row of a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.CloudConnect.Utilities
{
  public class DatabaseInformation
  {
    public string Version;
    public string Edition;
    public string ServerName;
    public string DatabaseName;
    /// <summary>
    /// GetDatabaseInformation stores int.MaxValue here when the procedure reports 0, so size
    /// comparisons against it need no special case.
    /// </summary>
    public int MaxSizeMB;
    /// <summary>
    /// Rounded from a decimal column, so 12.5 becomes 12 under the default banker's rounding of
    /// Math.Round.
    /// </summary>
    public int CurrentSizeMB;
  }

  public abstract class QueryBuilder
  {
    /// <summary>
    /// Cap applied by SetRowLimit, so no query built here asks for more than 10000 rows.
    /// </summary>
    public const int RowLimitUpperBounds = 10000;

    /// <summary>
    /// Holds the conditions only; the rownum and order-by parts are added each time QueryString is
    /// read.
    /// </summary>
    StringBuilder m_QueryString = new StringBuilder();
    /// <summary>
    /// The order of entries must match the order of "?" placeholders in m_QueryString, because
    /// BuildQuery binds them by position.
    /// </summary>
    List<Object> m_Params = new List<object>();
    string m_OrderBy = "";
    int m_RowLimit = RowLimitUpperBounds;

    protected QueryBuilder() { }

    protected QueryBuilder( String query, params Object[] parameters )
    {
      // A blank query also drops the given parameters, so the builder starts fully empty.
      if( !string.IsNullOrWhiteSpace( query ) )
      {
        m_QueryString.Append( query );
        if( parameters != null )
        {
          m_Params = parameters.ToList();
        }
      }
    }

    public List<Object> Parameters { get { return m_Params; } }

    public void AddConstraint( String constraint )
    {
      InternalAddConstraint( constraint );
    }

    public void AddConstraint( String constraint, object parameter )
    {
      InternalAddConstraint
      (
        constraint,
        parameter
      );
    }

    /// <summary>
    /// Adds " and " only when text already exists, so the first constraint has no leading
    /// connector. The parameter is appended only when it is not null.
    /// </summary>
    private void InternalAddConstraint( String constraint, Object parameter = null )
    {
      if( m_QueryString.Length != 0 )
      {
        m_QueryString.Append( " and " );
      }
      m_QueryString.Append( constraint );

      if( parameter != null )
      {
        m_Params.Add( parameter );
      }
    }

    public void AddConstraint<T, TReturn>( Expression<Func<T, TReturn>> expression, String constraint )
    {
      // The cast throws InvalidCastException when the lambda body is not a plain member access,
      // and only the last member name is used, so x => x.A.B yields "B".
      var memberExpression = ( MemberExpression ) expression.Body;

      InternalAddConstraint( memberExpression.Member.Name + " " + constraint );
    }

    public void AddConstraint<T, TReturn>( Expression<Func<T, TReturn>> expression, String constraint, TReturn parameter )
    {
      var memberExpression = ( MemberExpression ) expression.Body;

      InternalAddConstraint
      (
        memberExpression.Member.Name + " " + constraint,
        parameter
      );
    }

    public void AddConstraint( String constraint, object parameter1, object paramater2 )
    {
      AddTwoParameterConstraint( constraint, parameter1, paramater2 );
    }

    public void AddConstraintFieldOpValue( string field, string oper, Object value )
    {
      InternalAddConstraint( field + " " + oper + " ?", value );
    }

    public void AddConstraintFieldOpField( string field1, string oper, string field2 )
    {
      InternalAddConstraint( field1 + " " + oper + " " + field2 );
    }

    /// <summary>
    /// The constraint strings are joined directly to the member names with no space, so (x =&gt;
    /// x.Age, " &gt; ?", 3, y =&gt; y.Name, " = ?", "a") gives "(Age &gt; ? or Name = ?)" with
    /// parameters 3 and "a".
    /// </summary>
    public void AddOrConstraint<T, TReturn, T2, T2Return>( Expression<Func<T, TReturn>> p1, String constraint1, TReturn v1, Expression<Func<T2, T2Return>> p2, String constraint2, T2Return v2 )
    {
      var memberExpression1 = ( MemberExpression ) p1.Body;
      var memberExpression2 = ( MemberExpression ) p2.Body;

      AddTwoParameterConstraint
      (
        "(" + memberExpression1.Member.Name + constraint1 + " or " + memberExpression2.Member.Name + constraint2 + ")",
        v1,
        v2
      );
    }

    /// <summary>
    /// Both parameters are always added, even when null, unlike InternalAddConstraint.
    /// </summary>
    public void AddTwoParameterConstraint( String constraint, object parameter1, object paramater2 )
    {
      if( m_QueryString.Length != 0 )
      {
        m_QueryString.Append( " and " );
      }
      m_QueryString.Append( constraint );
      m_Params.Add( parameter1 );
      m_Params.Add( paramater2 );
    }

    public void AddLikeConstraint( string field, string valueLike )
    {
      InternalAddLikeConstraint( field, valueLike );
    }

    private void InternalAddLikeConstraint( string field, string valueLike )
    {
      // A blank pattern adds nothing at all, so an empty search box leaves the query unfiltered.
      if( !StringUtilities.IsNullOrWhiteSpace( valueLike ) )
      {
        //Escaping with '\\' doesn't seem to work. Note that the non-existing ESCAPE character doesn't exist works a lot faster
        //http://msdn.microsoft.com/en-us/library/ms179859.aspx
        InternalAddConstraint( field + " rlike ?", valueLike.ToXapLike() );
      }
    }


    public void AddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2 )
    {
      InternalAddLikeOrConstraint(
        field1, valueLike1, field2, valueLike2
        );
    }

    private void InternalAddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2 )
    {
      // If either value is blank, neither condition nor parameter is added, not just the blank
      // half.
      if( !StringUtilities.IsNullOrWhiteSpace( valueLike1 ) && !StringUtilities.IsNullOrWhiteSpace( valueLike2 ) )
      {
        if( m_QueryString.Length != 0 )
        {
          m_QueryString.Append( " and " );
        }

        string constraint = String.Format( "({0} rlike ? or {1} rlike ?)", field1, field2 );
        m_QueryString.Append( constraint );

        //Escaping with '\\' doesn't seem to work. Note that the non-existing ESCAPE character doesn't exist works a lot faster
        //http://msdn.microsoft.com/en-us/library/ms179859.aspx
        m_Params.Add( valueLike1.ToXapLike() );
        m_Params.Add( valueLike2.ToXapLike() );
      }
    }

    public void AddLikeConstraint<T, TReturn>( Expression<Func<T, TReturn>> expression, string valueLike )
    {
      var memberExpression = ( MemberExpression ) expression.Body;

      InternalAddLikeConstraint( memberExpression.Member.Name, valueLike );
    }

    public void AddLikeOrConstraint<T, TReturn>( Expression<Func<T, TReturn>> expression1, string valueLike1, Expression<Func<T, TReturn>> expression2, string valueLike2 )
    {
      var memberExpression1 = ( MemberExpression ) expression1.Body;
      var memberExpressionn2 = ( MemberExpression ) expression2.Body;

      InternalAddLikeOrConstraint
      (
        memberExpression1.Member.Name,
        valueLike1,
        memberExpressionn2.Member.Name,
        valueLike2
      );
    }

    public void AddLikeOrConstraint<T, TReturn>( Expression<Func<T, TReturn>> expression1, string valueLike1, Expression<Func<T, TReturn>> expression2, string valueLike2, Expression<Func<T, TReturn>> expression3, string valueLike3 )
    {
      var memberExpression1 = ( MemberExpression ) expression1.Body;
      var memberExpressionn2 = ( MemberExpression ) expression2.Body;
      var memberExpressionn3 = ( MemberExpression ) expression3.Body;

      // With three pairs this resolves to the six-argument overload, which requires all three
      // values to be non-blank.
      InternalAddLikeOrConstraint
      (
        memberExpression1.Member.Name,
        valueLike1,
        memberExpressionn2.Member.Name,
        valueLike2,
        memberExpressionn3.Member.Name,
        valueLike3
      );
    }

    public void AddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2, string field3, string valueLike3 )
    {
      InternalAddLikeOrConstraint
      (
        field1,
        valueLike1,
        field2,
        valueLike2,
        field3,
        valueLike3
      );
    }

    private void InternalAddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2, string field3, string valueLike3 )
    {
      if( !StringUtilities.IsNullOrWhiteSpace( valueLike1 ) && !StringUtilities.IsNullOrWhiteSpace( valueLike2 ) && !StringUtilities.IsNullOrWhiteSpace( valueLike3 ) )
      {
        if( m_QueryString.Length != 0 )
        {
          m_QueryString.Append( " and " );
        }

        string constraint = String.Format( "({0} rlike ? or {1} rlike ? or {2} rlike ?)", field1, field2, field3 );
        m_QueryString.Append( constraint );

        //Escaping with '\\' doesn't seem to work. Note that the non-existing ESCAPE character doesn't exist works a lot faster
        //http://msdn.microsoft.com/en-us/library/ms179859.aspx
        m_Params.Add( valueLike1.ToXapLike() );
        m_Params.Add( valueLike2.ToXapLike() );
        m_Params.Add( valueLike3.ToXapLike() );
      }
    }

    public void AddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2, string field3, string valueLike3, string field4, string valueLike4 )
    {
      InternalAddLikeOrConstraint
      (
        field1,
        valueLike1,
        field2,
        valueLike2,
        field3,
        valueLike3,
        field4,
        valueLike4
      );
    }

    private void InternalAddLikeOrConstraint( string field1, string valueLike1, string field2, string valueLike2, string field3, string valueLike3, string field4, string valueLike4 )
    {
      // The fourth value is not checked for blanks.
      if( !StringUtilities.IsNullOrWhiteSpace( valueLike1 ) && !StringUtilities.IsNullOrWhiteSpace( valueLike2 ) && !StringUtilities.IsNullOrWhiteSpace( valueLike3 ) )
      {
        if( m_QueryString.Length != 0 )
        {
          m_QueryString.Append( " and " );
        }

        string constraint = String.Format( "(" + field1 + " rlike ? or " + field2 + " rlike ? or " + field3 + " rlike ? or " + field4 + " rlike ?)" );
        m_QueryString.Append( constraint );

        //Escaping with '\\' doesn't seem to work. Note that the non-existing ESCAPE character doesn't exist works a lot faster
        //http://msdn.microsoft.com/en-us/library/ms179859.aspx
        m_Params.Add( valueLike1.ToXapLike() );
        m_Params.Add( valueLike2.ToXapLike() );
        m_Params.Add( valueLike3.ToXapLike() );
        m_Params.Add( valueLike4.ToXapLike() );
      }
    }

    /// <summary>
    /// Appends with no separator, so the caller must supply commas: calls with "a" then ", b" give
    /// "a, b".
    /// </summary>
    protected QueryBuilder AddOrderBy( String orderBy )
    {
      m_OrderBy += orderBy;
      return this;
    }

    private string EscapeLike( string like )
    {
      //If you want % to match a literal % character, precede it by the escape character.
      // If you want _ to match a literal _ character, precede it by the escape character.
      // If you want [ to match a literal [ character, precede it by the escape character.
      //Characters within this fixed-length character string are seen literally. No special characters (those shown in the preceding rules) are supported.
      //It is not true. Just backslash is escaped.
      return like.Replace( @"\", @"\\" );
    }

    public void AddInIds( string idField, IEnumerable<String> idSet )
    {
      DebuggingNoTranslate.AlwaysAssert( idSet != null, "idSet is null" );

      // An empty set still adds one equality constraint with a single parameter, so the text never
      // holds an empty "in ()" list.
      if( !idSet.Any() )
      {
        AddConstraint( idField + " = ?", "this is a random value that should not match anything" );
        return;
      }

      // Materialised once so the placeholders and the values added to m_Params come from the same
      // enumeration.
      var ids = idSet.ToList();
      // One "?" per id, e.g. three ids give "Id in (?,?,?)", followed by the three ids in the same
      // order.
      InternalAddConstraint( idField + " in (" + string.Join( ",", ids.Select( t => "?" ) ) + ")" );
      m_Params.AddRange( ids.Cast<object>() );
    }

    public void AddInIds( string idField, IEnumerable<int> idSet )
    {
      DebuggingNoTranslate.AlwaysAssert( idSet != null, "idSet is null" );

      // Same handling of an empty set as the string overload, using a fixed integer as the
      // parameter.
      if( !idSet.Any() )
      {
        InternalAddConstraint( idField + " = ?", -12345 );
        return;
      }

      //Limitation: weird query parser bug: first item can't be empty
      InternalAddConstraint( idField + " in (" + idSet.CslString() + ")" );
    }

    /// <summary>
    /// Clamps to RowLimitUpperBounds: 50000 becomes 10000 and 500 stays 500; values at or below
    /// zero pass through unchanged.
    /// </summary>
    protected void SetRowLimit( int value )
    {
      m_RowLimit = value;
      m_RowLimit = Math.Min( m_RowLimit, RowLimitUpperBounds );
    }

    public int GetRowLimit()
    {
      return m_RowLimit;
    }


    /// <summary>
    /// Every call rebuilds the string; with constraints "a = ?" and "b &gt; ?", limit 100 and order
    /// "a" it returns "a = ? and b &gt; ? and rownum &lt;= 100 order by a".
    /// </summary>
    public string QueryString
    {
      get
      {
        var res = m_QueryString.ToString();
        // With no constraints the result starts directly with the rownum condition, so the row cap
        // is always present.
        if( res != "" )
        {
          res += " and ";
        }
        res += "rownum <= " + m_RowLimit;

        if( !string.IsNullOrWhiteSpace( m_OrderBy ) )
        {
          res = res + " order by " + m_OrderBy;
        }
        return res;
      }
    }

    /// <summary>
    /// If you want to do projection of class fields, assign here array of field names
    ///  before you build SqlQuery
    /// </summary>
    public String[] Projections
    {
      get;
      set;
    }

    /// <summary>
    /// Placeholders are numbered from 1, so m_Params[0] binds to the first "?" in QueryString.
    /// </summary>
    protected GigaSpaces.Core.SqlQuery<T> BuildQuery<T>()
    {
      var res = new GigaSpaces.Core.SqlQuery<T>( QueryString );
      for( int i = 0; i < m_Params.Count; i++ )
      {
        res.SetParameter( i + 1, m_Params[ i ] );
      }

      // A null array means no projection, but an empty array fails the assertion.
      if( Projections != null )
      {
        Debugging.AlwaysAssert( CloudConnectUtilitiesError.EmptyProjectionList,
          Projections.Any() );
        res.Projections = Projections;
      }

      return res;
    }
  }

  /// <summary>
  /// Fixes the result type so callers get typed queries and can chain OrderBy and RowLimit.
  /// </summary>
  public class QueryBuilder<T> : QueryBuilder
  {
    public QueryBuilder() { }

    public QueryBuilder( String query, params Object[] parameters )
      : base( query, parameters )
    { }

    public GigaSpaces.Core.SqlQuery<T> GetQuery()
    {
      return BuildQuery<T>();
    }

    /// <summary>
    /// Returns the same SqlQuery as GetQuery, typed as the interface.
    /// </summary>
    public GigaSpaces.Core.IQuery<T> GetIQuery()
    {
      return BuildQuery<T>();
    }

    public QueryBuilder<T> OrderBy( String orderByValue )
    {
      AddOrderBy( orderByValue );
      return this;
    }

    public QueryBuilder<T> RowLimit( int? limit )
    {
      // A null limit resets to the 10000 cap rather than leaving the previous value.
      SetRowLimit( limit ?? RowLimitUpperBounds );
      return this;
    }



    /// <summary>
    /// No parameter is added, so the placeholder positions of later constraints are unaffected.
    /// </summary>
    internal void AddConstraintFieldIsNotNull( string v )
    {
      AddConstraint( v + " is not null" );
    }
  }
}
