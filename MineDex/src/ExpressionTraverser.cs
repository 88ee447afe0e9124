/*
 * Walks a LINQ expression tree and decides which parts of a query can be answered from a table's
 * key or indexes, then turns those parts into a tree of filter processes. Each constructor call
 * classifies one node by its NodeType and builds traversers for its operands, keeping the
 * optimizable ones in Children. While it does this it may compute values at once by reading
 * members or invoking methods. CreateFilterProcess later walks the same Children to emit
 * IndexFilterRoutine leaves and FilterCombiner nodes. It reads only what construction cached, so a
 * traverser must be fully built before it is asked for a filter.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using MineDex;
using MineDex.FilteredRetrieval;

public class ExpressionTraverser
{
    private Expression SourceExpression;
    private TableSchema Structure;

    private bool OptimizeFlag;
    public bool CanOptimize { get { return OptimizeFlag; } set { OptimizeFlag = value; } }

    /// <summary>
    /// Name of the record field this node refers to; set by a member access on the query parameter,
    /// passed up through Convert nodes and read by preloadComparison.
    /// </summary>
    private string FieldName;
    /// <summary>
    /// Value resolved during construction: a constant, a member read through reflection, a method
    /// result, or the parameter expression itself; stays null when nothing could be resolved.
    /// </summary>
    private object Value;

    /// <summary>
    /// Sub-traversers kept for CreateFilterProcess; for comparisons index 0 is the left operand and
    /// index 1 the right, which preloadComparison relies on when turning the operator round.
    /// </summary>
    List<ExpressionTraverser> Children;

    public ExpressionTraverser( Expression Source, TableSchema TargetStructure )
    {
        SourceExpression = Source;
        Structure = TargetStructure;
        Children = new List<ExpressionTraverser>();
        CanOptimize = false;

        // A null source, such as the missing target of a static method call, leaves the node
        // unoptimizable with no children.
        if (SourceExpression == null ){ return; }
        
        switch( SourceExpression.NodeType )
        {
            // Bitwise And is handled like AndAlso, and Or like OrElse, so both forms of a boolean
            // condition build the same combiner.
            case ExpressionType.And:
            case ExpressionType.AndAlso:
                cacheAnd();
                break;
            case ExpressionType.Or:
            case ExpressionType.OrElse:
                cacheOr();
                break;
            case ExpressionType.Equal:
            case ExpressionType.GreaterThan:
            case ExpressionType.GreaterThanOrEqual:
            case ExpressionType.LessThan:
            case ExpressionType.LessThanOrEqual:
                cacheComparison();
                break;
            case ExpressionType.Lambda:
                cacheLambda();
                break;
            case ExpressionType.MemberAccess:
                cacheMember();
                break;
            case ExpressionType.Constant:
                cacheConstant();
                break;
            case ExpressionType.Call:
                cacheCall();
                break;
            case ExpressionType.Convert:
                cacheConvert();
                break;
            case ExpressionType.Not:
                cacheNot();
                break;
            // NotEqual and Not are never optimizable, and their operands are not traversed at all.
            case ExpressionType.NotEqual:
                CanOptimize = false;
                break;
            // A bare parameter counts as optimizable and carries the parameter expression itself
            // as its Value.
            case ExpressionType.Parameter:
                Value = SourceExpression;
                CanOptimize = true;
                break;

            // Any node type not listed, for example an addition such as x.A + 1, throws instead of
            // being marked unoptimizable, and the exception passes up through every enclosing
            // traverser.
            default:
                throw new Exception("Unsupported Pre-Optimization Expression Type: " + Source.NodeType.ToString());
        }
    }

    /// <summary>
    /// An AND stays optimizable when either side is, and only the optimizable sides are kept;
    /// leaving a side out can only widen the set the later intersection returns, never drop a
    /// record that meets both sides.
    /// </summary>
    private void cacheAnd()
    {
        BinaryExpression BExpr = SourceExpression as BinaryExpression;
        var LeftHandTraverser = new ExpressionTraverser(BExpr.Left, Structure);
        var RightHandTraverser = new ExpressionTraverser(BExpr.Right, Structure);
        CanOptimize = LeftHandTraverser.CanOptimize || RightHandTraverser.CanOptimize;
        if( LeftHandTraverser.CanOptimize )
            Children.Add(LeftHandTraverser);
        if( RightHandTraverser.CanOptimize )
            Children.Add(RightHandTraverser);
    }

    /// <summary>
    /// An OR needs both sides optimizable, because a union built from one side alone would miss the
    /// records matched only by the other; if either fails, no children are kept.
    /// </summary>
    private void cacheOr()
    {
        BinaryExpression BExpr = SourceExpression as BinaryExpression;
        var LeftHandTraverser = new ExpressionTraverser(BExpr.Left, Structure);
        var RightHandTraverser = new ExpressionTraverser(BExpr.Right, Structure);
        CanOptimize = LeftHandTraverser.CanOptimize && RightHandTraverser.CanOptimize;
        if (CanOptimize)
        {
            Children.Add(LeftHandTraverser);
            Children.Add(RightHandTraverser);
        }
    }

    private void cacheNot()
    {
        CanOptimize = false;
    }

    /// <summary>
    /// The left side is traversed first, and if it cannot be optimized the right side is never
    /// traversed, so a method call on the right is not invoked.
    /// </summary>
    private void cacheComparison()
    {
        // Find out of the left and right are both optimizable:
        BinaryExpression BExpr = SourceExpression as BinaryExpression;
        var LeftHandTraverser = new ExpressionTraverser(BExpr.Left, Structure);
        if (LeftHandTraverser.CanOptimize == false)
        {
            CanOptimize = false;
            return;
        }
        // Find out if the right side can be optimized
        var RightHandTraverser = new ExpressionTraverser(BExpr.Right, Structure);
        CanOptimize = LeftHandTraverser.CanOptimize && RightHandTraverser.CanOptimize;

        // Cache the resulting expressions:
        if (CanOptimize)
        {
            Children.Add(LeftHandTraverser);
            Children.Add(RightHandTraverser);
        }
    }

    /// <summary>
    /// The body's traverser is added even when it cannot be optimized, so Children[0] always
    /// exists; CreateFilterProcess returns null before reading it in that case.
    /// </summary>
    private void cacheLambda()
    {
        var LambdaBodyTraverser = new ExpressionTraverser( ( SourceExpression as LambdaExpression ).Body, Structure );
        CanOptimize = LambdaBodyTraverser.CanOptimize;
        Children.Add(LambdaBodyTraverser);
    }

    /// <summary>
    /// Resolves a member access either to a record field, setting FieldName, or to a value that can
    /// be computed now, setting Value; nested member and call chains are resolved by traversing
    /// their inner expression first.
    /// </summary>
    private void cacheMember()
    {
        var MemberEval = SourceExpression as MemberExpression;

        // PropertyInfo StaticInfo
        //  This means, that we are finding a static property tree
        //  to access. E.g., DateTime.Now
        if (MemberEval.Expression == null && MemberEval.Member is System.Reflection.PropertyInfo)
        {
            var PropertyAccessor = MemberEval.Member as PropertyInfo;

            // Only a static getter is invoked here, but the node is marked optimizable either way.
            if( PropertyAccessor.GetGetMethod().IsStatic )
                Value = PropertyAccessor.GetMethod.Invoke(null, null);

            CanOptimize = true;
        }
        // FieldInfo StaticInfo
        //  This means, that we are finding a static field
        //  to access.
        else if (MemberEval.Expression == null && MemberEval.Member != null && MemberEval.Member is System.Reflection.FieldInfo)
        {
            var FieldAccessor = MemberEval.Member as FieldInfo;
            Value = FieldAccessor.GetValue(MemberEval);

            CanOptimize = true;
        }
        else if (MemberEval.Expression.NodeType == ExpressionType.Constant)
        {
            // "literal"
            if (MemberEval.Member.Name == null)
            {
                Value = (MemberEval.Expression as ConstantExpression).Value;          // I.e., (object)!= null for literals.
                CanOptimize = true;
            }
            else
            {
                var ConstantExpr = MemberEval.Expression as ConstantExpression;
                evaluateMember(MemberEval, ConstantExpr.Value);
            }
        }
        else if (MemberEval.Expression.NodeType == ExpressionType.Parameter && MemberEval.Member.DeclaringType.Name == Structure.Name)
        {
            FieldName = MemberEval.Member.Name;
            int FieldPosition = Structure.IndexOfField(FieldName);
            if (FieldPosition == -1)
            {
                CanOptimize = false;
                return;
            }

            // Optimizable only when the field is the key field or the underlying byte of its index
            // type is nonzero.
            CanOptimize = Structure.KeyField == FieldPosition || (byte)Structure.GetIndexType(FieldPosition) != 0;

        }
        else if (MemberEval.Expression.NodeType == ExpressionType.Call)
        {
            // For an access such as GetItem().Limit, the call is evaluated first and its result
            // becomes the instance whose member is read; a call that yields null leaves this node
            // unoptimizable.
            var CallEval = new ExpressionTraverser(MemberEval.Expression, Structure);
            evaluateMember(MemberEval, CallEval.Value);
        }
        else
        {
            // Chains such as a.b.c resolve recursively: the inner traverser produces the object
            // for a.b, and evaluateMember reads c from it.
            var StructureEval = new ExpressionTraverser(MemberEval.Expression, Structure);

            // x.MethodCall (expr)
            evaluateMember(MemberEval, StructureEval.Value);
        }
    }

    /// <summary>
    /// Reads MemberAccess.Member from Instance through reflection and marks the node optimizable; a
    /// null instance returns early and leaves CanOptimize false.
    /// </summary>
    void evaluateMember(MemberExpression MemberAccess, object Instance)
    {
        if (Instance == null) return;

        // x.Field Reference
        if (MemberAccess.Member.Name != null)
        {
            // Need to eval the type of the expressions (why is it not exposed?)
            var ToMemberType = MemberAccess.Expression.GetType();

            // A captured local variable arrives as a field read on a constant object, so this
            // branch reads it now; for x => x.A > limit the right-hand node's Value becomes the
            // current value of limit.
            if (ToMemberType == typeof(ConstantExpression) || 
                MemberAccess.Expression.NodeType == ExpressionType.Constant ||
                MemberAccess.Expression.NodeType == ExpressionType.Call)
            {
                Expression LeftHandOfMemberExpr = MemberAccess.Expression;
                // Lookup order is public field, then public property, then non-public instance
                // field, then a property searched with non-public and static flags; a member found
                // by none of these throws.
                FieldInfo Eval = LeftHandOfMemberExpr.Type.GetField(MemberAccess.Member.Name);
                if (Eval != null)
                    Value = Eval.GetValue(Instance);
                else
                {
                    PropertyInfo EvalProp = LeftHandOfMemberExpr.Type.GetProperty(MemberAccess.Member.Name);
                    if (EvalProp != null)
                        Value = EvalProp.GetValue(Instance);
                    else
                    {
                        Eval = LeftHandOfMemberExpr.Type.GetField(MemberAccess.Member.Name, BindingFlags.Instance | BindingFlags.NonPublic);
                        if (Eval != null)
                            Value = Eval.GetValue(Instance);
                        else
                        {
                            EvalProp = LeftHandOfMemberExpr.Type.GetProperty(MemberAccess.Member.Name, BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
                            if (EvalProp != null)
                                Value = EvalProp.GetValue(Instance);
                            else
                                throw new Exception("Tough to get these properties out.");
                        }
                    }
                }
                CanOptimize = true;
            }
            else if (ToMemberType.Name == "TypedParameterExpression")
            {
                // Value and CanOptimize are left unchanged on this path.
                var ParamExpr = MemberAccess.Expression as ParameterExpression;
                // No need to process this, just a type hint.
                ParamExpr.Type.GetProperty(ParamExpr.Name);
            }
            else
            {
                // Here the member is read from the object produced by an inner member access,
                // using that inner expression's Type; a public field is tried before a public
                // property.
                var ToMemberExpressionChain = (MemberExpression)MemberAccess.Expression;

                var MemberEval = ToMemberExpressionChain.Type.GetField(MemberAccess.Member.Name);

                if (MemberEval != null)
                    Value = MemberEval.GetValue(Instance);
                else
                {
                    var PropertyEval = ToMemberExpressionChain.Type.GetProperty(MemberAccess.Member.Name);
                    Value = PropertyEval.GetValue(Instance);
                }
                CanOptimize = true;
            }
        }
        // x => x
        //  Always evaluate a constant expression without using its member info -- this prevents
        //  a null member name.
        else
        {
            Value = ((ConstantExpression)MemberAccess.Expression).Value;
            CanOptimize = true;
        }
    }

    /// <summary>
    /// A null constant is still optimizable but leaves Value null, so a comparison such as x.A ==
    /// null reaches the exception at the end of preloadComparison.
    /// </summary>
    private void cacheConstant()
    {
        var ToConstant = SourceExpression as ConstantExpression;
        Value = ToConstant.Value;
        CanOptimize = true;
    }

    /// <summary>
    /// Evaluates a method call during traversal when its target and every argument can be resolved,
    /// and caches the result as Value; the method really runs here, so any side effects happen
    /// while the traverser is built.
    /// </summary>
    private void cacheCall()
    {
        var MethodExpression = SourceExpression as MethodCallExpression;
        var InvokationMethodName = MethodExpression.Method.Name;

        // Can't accelerate... yet?
        switch (InvokationMethodName)
        {
            // Calls with these names return before any argument is evaluated, so they are never
            // invoked here and the node stays unoptimizable.
            case "Equals":
            case "SequenceEqual":
            case "Contains":
            case "Any":
            case "StartsWith":
            case "ToUpper":
            case "ToLower":
            case "Trim":
                CanOptimize = false;
                return;
        }

        // Arguments are traversed against a fresh, empty structure, so a record field used as an
        // argument cannot match the stored type and has no value here: such a call depends on the
        // record and is left unoptimized, as is one on a record field's value.
        var Egads = new object[MethodExpression.Arguments.Count];
        // Any argument that cannot be resolved returns at once, leaving CanOptimize false and the
        // method uninvoked.
        for (int i = 0; i < Egads.Length; i++)
        {
            var NewHierarchy = new TableSchema();
            var Traveler = new ExpressionTraverser(MethodExpression.Arguments[i], NewHierarchy);
            if (!Traveler.CanOptimize) return;
            Egads[i] = Traveler.Value;
        }

        // For a static method Object is null, so TInstance has no value and Invoke receives a null
        // target; for Math.Max(3, 7) the arguments resolve to 3 and 7, Invoke returns 7, and Value
        // becomes 7.
        var TInstance = new ExpressionTraverser(MethodExpression.Object, new TableSchema() );
        if (MethodExpression.Object != null && !TInstance.CanOptimize) return;
        var TInvocation = MethodExpression.Method.Invoke(TInstance.Value, Egads);

        // A call that returns null, including a void method, stays unoptimizable.
        if (TInvocation != null)
        {
            CanOptimize = true;
            Value = TInvocation;         // Cache the result.
        }
    }

    /// <summary>
    /// Convert is transparent: a cast such as (long)x.A keeps its operand's field name, value and
    /// flag, so comparisons on converted fields can still reach an index.
    /// </summary>
    private void cacheConvert()
    {
        var ConvertExpr = SourceExpression as UnaryExpression;
        var UnaryOp = new ExpressionTraverser(ConvertExpr.Operand, Structure);

        FieldName = UnaryOp.FieldName;
        Value = UnaryOp.Value;
        CanOptimize = UnaryOp.CanOptimize;
    }



    /// <summary>
    /// Builds the filter tree from the cached traversal and returns null for an unoptimizable node.
    /// </summary>
    public IFilterProcess CreateFilterProcess()
    {
        if (CanOptimize == false) return null;
        switch( SourceExpression.NodeType )
        {
            // A comparison:
            //  1) Will make a decision on whether or not we can optimze the filter.
            //  2) Will try and pre-generate the value for the query.
            case ExpressionType.Equal:
            case ExpressionType.GreaterThan:
            case ExpressionType.GreaterThanOrEqual:
            case ExpressionType.LessThan:
            case ExpressionType.LessThanOrEqual:
                return preloadComparison();
            case ExpressionType.Lambda:
                return Children[0].CreateFilterProcess();
            // A bare boolean field, as in x => x.Active, becomes an exact match against true at
            // that field's position.
            case ExpressionType.MemberAccess:
                return new IndexFilterRoutine(Structure)
                {
                    FieldPosition = Structure.IndexOfField(FieldName),
                    RequestType = IndexRequestType.ExactMatch,
                    TargetValue = true
                };
            // A combiner:
            //  1) Verify that both branches are OK.
            //  a) Do something different with OR.
            //  b) Do something different with AND.
            case ExpressionType.And:
            case ExpressionType.AndAlso:
                {
                    // Exclusive intersects the children's results; only optimizable sides were
                    // kept, so a one-sided AND yields a combiner with a single child.
                    FilterCombiner NewCombiner = new FilterCombiner(Structure) { CombinationType = CombinationType.Exclusive };
                    Children.ForEach(x => NewCombiner.FilterProcesses.Add(x.CreateFilterProcess()));
                    return NewCombiner;
                }

            case ExpressionType.Or:
            case ExpressionType.OrElse:
                {
                    // Inclusive unites the results of both children, which cacheOr keeps only when
                    // both are present.
                    FilterCombiner NewCombiner = new FilterCombiner(Structure) { CombinationType = CombinationType.Inclusive };
                    Children.ForEach(x => NewCombiner.FilterProcesses.Add(x.CreateFilterProcess()));
                    return NewCombiner;
                }

            default:
                throw new Exception("Unsupported Pre-Optimization Expression Type: " + SourceExpression.NodeType.ToString());
        }
    }

    /// <summary>
    /// Merges the field name and the constant from the two sides in either order, so both x.A &gt;
    /// 5 and 5 &gt; x.A yield a field and a value; with the constant on the left the operator is
    /// turned round, so 5 &gt; x.A asks for x.A &lt; 5.
    /// </summary>
    private IFilterProcess preloadComparison()
    {
        // Later children overwrite earlier ones, so with fields on both sides the right side's
        // name wins; a field side sets no Value, so x.A > x.B ends in the exception below.
        foreach (var Child in Children)
        {
            if (Child.FieldName != null)
                FieldName = Child.FieldName;
            if (Child.Value != null)
                Value = Child.Value;
        }
        
        if (FieldName != null && Value != null)
        {
            var NewProcess = new IndexFilterRoutine(Structure);
            NewProcess.FieldPosition = Structure.IndexOfField(FieldName);
            NewProcess.TargetValue = Value;

            var NodeType = SourceExpression.NodeType;
            // Only a field on the right turns the operator round, and Equal, being symmetric, is
            // left as it is; for 5 >= x.A the request becomes LessThanOrEqual with a target of 5.
            if (Children.Count > 1 && Children[1].FieldName != null)
            {
                if (NodeType == ExpressionType.LessThan) NodeType = ExpressionType.GreaterThan;
                else if (NodeType == ExpressionType.GreaterThan) NodeType = ExpressionType.LessThan;
                else if (NodeType == ExpressionType.LessThanOrEqual) NodeType = ExpressionType.GreaterThanOrEqual;
                else if (NodeType == ExpressionType.GreaterThanOrEqual) NodeType = ExpressionType.LessThanOrEqual;
            }
            switch (NodeType)
            {
                case ExpressionType.Equal:
                    NewProcess.RequestType = IndexRequestType.ExactMatch;
                    break;
                case ExpressionType.LessThan:
                    NewProcess.RequestType = IndexRequestType.LessThan;
                    break;
                case ExpressionType.LessThanOrEqual:
                    NewProcess.RequestType = IndexRequestType.LessThanOrEqual;
                    break;
                case ExpressionType.GreaterThan:
                    NewProcess.RequestType = IndexRequestType.GreaterThan;
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    NewProcess.RequestType = IndexRequestType.GreaterThanOrEqual;
                    break;
                default:
                    throw new Exception( "preloadComparison: Unable to resolve comparison: " + SourceExpression.NodeType.ToString() );
                    
            }

            return NewProcess;
        }
        else
            throw new Exception("Attempted to accelerate a node that cannot optimize.");
    }

    static TableSchema SharedStructure = new TableSchema();
    
}
