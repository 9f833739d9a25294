/*
 * Unit tests for the arithmetic library: the carry and borrow counters, the result range and limit
 * checks in GetResult, the item texts and descriptions, bracket placement in GetString, compound
 * expressions, Generate, and the parallel Generator with its progress reports and cancellation.
 * One further test covers the earlier MentalArithmetic namespace through the alias Old. The
 * helpers build items whose operands are fixed or single digits, so each result is predictable.
 * Ranges are half-open, so Num(a, a + 1) holds only the value a.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bellanex.MentalArithmetic;
using Xunit;
using Old = MentalArithmetic;

namespace Tests;

public class LibraryTests
{
    static readonly CancellationToken T = CancellationToken.None;

    /// <summary>
    /// Num(2, 10) covers 2 to 9, which the descriptions print as "2~9".
    /// </summary>
    static NumberArithItem Num(int min, int max) => new NumberArithItem { Min = min, Max = max };
    static ArithItemResult N(int v) => new ArithItemResult { Result = v };
    /// <summary>
    /// R builds one binary node with the operator as given ("*", "/"), and GetString prints these
    /// as × and ÷.
    /// </summary>
    static ArithItemResult R(ArithItemResult a, string op, ArithItemResult b) => new ArithItemResult { First = a, ArithOperater = op, Second = b };

    // limit: CarryNum / BorrowingNum (-1: none); for "/" AllowRemainder (0: false)
    static ArithItem Build(string op, ArithItem x, ArithItem y, int min, int max, int limit = -1) => op switch
    {
        "+" => new AddArithItem { Addend = x, Addor = y, SumMin = min, SumMax = max, CarryNum = limit },
        "-" => new SubArithItem { Minuend = x, Subtrahend = y, DifferenceMinNum = min, DifferenceMaxNum = max, BorrowingNum = limit },
        "*" => new MultipleArithItem { Multiplicand = x, Multiplier = y, ProductMinNum = min, ProductMaxNum = max, CarryNum = limit },
        _ => new DivideArithItem { Divident = x, Dividor = y, QuotientMinNum = min, QuotientMaxNum = max, AllowRemainder = limit != 0 },
    };

    /// <summary>
    /// Both operands are pinned: Fixed("+", 15, 7, …) always draws 15 + 7, so only the result range
    /// and the limit decide whether GetResult returns null.
    /// </summary>
    static ArithItem Fixed(string op, int a, int b, int min, int max, int limit = -1) => Build(op, Num(a, a + 1), Num(b, b + 1), min, max, limit);

    /// <summary>
    /// Operands are 0–9 and the result range is 0–9 with no limit; for +, only pairs that sum below
    /// 10 fit.
    /// </summary>
    static ArithItem Digits(string op, int req = 0)
    {
        var item = Build(op, Num(0, 10), Num(0, 10), 0, 10);
        item.ReqNumber = req;
        return item;
    }

    [Theory]
    [InlineData("+", 12, 3, 0)]
    [InlineData("+", 15, 7, 1)]
    [InlineData("+", 95, 7, 2)]   // carry past the shorter operand
    [InlineData("-", 58, 17, 0)]
    [InlineData("-", 52, 17, 1)]
    [InlineData("-", 100, 1, 2)]  // borrow through the zeros
    [InlineData("*", 12, 3, 0)]
    [InlineData("*", 25, 4, 2)]   // 5×4 carries 2, so 2×4+2 carries
    [InlineData("*", 4, 25, 2)]   // the one-digit factor first
    [InlineData("*", 19, 29, 2)]  // 9×9 carries 8, so 1×2+8 carries
    public void CarryAndBorrowCounts(string op, int a, int b, int expected)
    {
        // The counters are called on a plain ArithItem, so they depend only on the two numbers.
        var i = new ArithItem();
        // Worked cases: for 15 + 7, 5+7=12 carries and 1+0+1=2 does not, giving 1; for 52 - 17,
        // 2<7 borrows and 5-1-1=3 does not, giving 1; for 100 - 1, the borrow passes through both
        // zeros, giving 2.
        Assert.Equal(expected, op == "+" ? i.CarryNumForAdd(a, b) : op == "-" ? i.BorrowNumForSub(a, b) : i.CarryNumForMultiple(a, b));
    }

    [Theory]
    [InlineData("+", 15, 7, 22)]
    [InlineData("-", 52, 17, 35)]
    [InlineData("*", 3, 5, 15)]
    [InlineData("/", 7, 2, 3)]
    public void GetResultKeepsResultRange(string op, int a, int b, int result)
    {
        // For 7 / 2 the limit is -1, so a remainder is allowed and the result is the quotient 3.
        Assert.Equal(result, Fixed(op, a, b, result, result + 1).GetResult(T)?.Result); // min inclusive
        Assert.Null(Fixed(op, a, b, result + 1, 99).GetResult(T));
        Assert.Null(Fixed(op, a, b, 0, result).GetResult(T)); // max exclusive
    }

    [Theory]
    [InlineData("+", 15, 7, 0, null)]
    [InlineData("+", 15, 7, 1, "15 + 7 = 22")]
    [InlineData("-", 52, 17, 0, null)]
    [InlineData("-", 52, 17, 1, "52 - 17 = 35")]
    [InlineData("/", 7, 2, 0, null)]        // remainder not allowed
    [InlineData("/", 8, 2, 0, "8 ÷ 2 = 4")]
    [InlineData("/", 7, 0, 1, null)]        // divisor 0
    public void GetResultKeepsLimits(string op, int a, int b, int limit, string expected)
    {
        // The range 0–98 holds every result here, so only the limit decides: 15 + 7 has one carry,
        // so a limit of 0 refuses it and 1 accepts it, and 8 ÷ 2 leaves no remainder, so it passes
        // even with remainders refused.
        var r = Fixed(op, a, b, 0, 99, limit).GetResult(T);
        Assert.Equal(expected, r == null ? null : $"{r.GetString(false, T)} = {r.Result}");
    }

    [Fact] // multiplication carries, not CarryNumForAdd's (3+5 has none)
    public void MultipleCarryLimitCountsMultiplicationCarries()
    {
        // 3 × 5 = 15 carries 1 in multiplication, so a carry limit of 0 gives null.
        Assert.Null(Fixed("*", 3, 5, 0, 99, 0).GetResult(T));
        Assert.Equal(15, Fixed("*", 3, 5, 0, 99, 1).GetResult(T)?.Result);
    }

    [Theory]
    [InlineData("+", -1, "加法", "被加数：2~9，加数：1~9，和：0~9")]
    [InlineData("+", 1, "加法", "被加数：2~9，加数：1~9，和：0~9，1次进位")]
    [InlineData("-", -1, "减法", "被减数：2~9，减数：1~9，差：0~9")]
    [InlineData("-", 2, "减法", "被减数：2~9，减数：1~9，差：0~9，2次借位")]
    [InlineData("/", 0, "除法", "被除数：2~9，除数：1~9，商：0~9，不允许余数")]
    [InlineData("/", 1, "除法", "被除数：2~9，除数：1~9，商：0~9，允许余数")]
    public void TextAndDescription(string op, int limit, string name, string description)
    {
        // Operands are 2–9 and 1–9 and the result is 0–9. A limit of -1 leaves the carry or borrow
        // phrase out of the description, while for ÷ the limit only chooses between 允许 and 不允许余数.
        var item = Build(op, Num(2, 10), Num(1, 10), 0, 10, limit);
        item.ReqNumber = 5;
        Assert.Equal(name + "(5道题)", item.Text);
        Assert.Equal(description, item.Description);
    }

    [Fact]
    public void NumberTailZero()
    {
        // With TailZero = 1, every one of the 200 draws must end in 0 and must not be 0 itself.
        var num = new NumberArithItem { Min = 0, Max = 1000, TailZero = 1 };
        for (int i = 0; i < 200; i++)
        {
            int v = num.GetResult(T).Result;
            Assert.True(v != 0 && v % 10 == 0);
        }
        // Max 100 is shown as 99, the last value in the range.
        Assert.Equal("从10到99，后1位为0", new NumberArithItem { Min = 10, Max = 100, TailZero = 1 }.Description);
        Assert.Equal("从10到99", Num(10, 100).Description);
    }

    [Fact]
    public void GetStringBrackets()
    {
        string S(ArithItemResult r) => r.GetString(false, T);
        // forcebracket: every compound operand
        Assert.Equal("(1 × 2) + (3 ÷ 4)", R(R(N(1), "*", N(2)), "+", R(N(3), "/", N(4))).GetString(true, T));
        // otherwise only where precedence needs it
        Assert.Equal("(1 + 2) × 3", S(R(R(N(1), "+", N(2)), "*", N(3))));
        Assert.Equal("3 × (1 + 2)", S(R(N(3), "*", R(N(1), "+", N(2)))));
        Assert.Equal("1 × 2 + 3", S(R(R(N(1), "*", N(2)), "+", N(3))));
        Assert.Equal("1 - (2 + 3)", S(R(N(1), "-", R(N(2), "+", N(3)))));
        // A same-operator + on the right needs no brackets, whereas - and ÷ with a compound right
        // operand do get them.
        Assert.Equal("1 + 2 + 3", S(R(N(1), "+", R(N(2), "+", N(3)))));
        Assert.Equal("8 ÷ (4 ÷ 2)", S(R(N(8), "/", R(N(4), "/", N(2)))));
    }

    // sorted operator symbols of each result
    static IEnumerable<string> Operators(CompoundArithItem item) => Enumerable.Range(0, 50)
        .Select(_ => item.GetResult(T)).Where(r => r != null)
        .Select(r => string.Concat(r.GetString(false, T).Where(c => "+-×÷".Contains(c)).OrderBy(c => c)));

    [Fact]
    public void CompoundOperatorNumRangeAndDescription()
    {
        // Num(2, 3) allows exactly 2 operators, which the description shows as 2~2.
        var item = new CompoundArithItem { OperatorNumRange = Num(2, 3), AllowedOperator = new List<ArithItem> { Digits("+"), Digits("-") } };
        Assert.Equal("允许+,-,运算符数目:2~2", item.Description);
        Assert.All(Operators(item), ops => Assert.Matches("^[+-]{2}$", ops));
    }

    [Fact]
    public void CompoundOneOperatorOnlyOnce()
    {
        var item = new CompoundArithItem
        {
            OperatorNumRange = Num(3, 4),
            OneOperatorOnlyOnce = true,
            AllowedOperator = new[] { "+", "-", "*" }.Select(op => Digits(op)).ToList(),
        };
        // With three operators, each allowed once, and three types, every expression uses +, - and
        // × exactly once; sorted by character code they read "+-×".
        Assert.All(Operators(item), ops => Assert.Equal("+-×", ops));
        // × never fits an operand of +: the mismatch uses it up, and the expression starts again
        item.OperatorNumRange = Num(2, 3);
        // Products of 30–81 exceed the 0–9 operands that Digits("+") accepts.
        item.AllowedOperator = new List<ArithItem> { Digits("+"), Build("*", Num(1, 10), Num(1, 10), 30, 82) };
        Assert.All(Operators(item), ops => Assert.Equal("+×", ops));
    }

    [Fact]
    public async Task CompoundThatNeverFitsStopsOnCancel()
    {
        // The only type is × with products of 30–81, and two operators need a product as a factor
        // of 1–9, which never happens, so GetResult keeps trying until it is cancelled.
        var item = new CompoundArithItem { OperatorNumRange = Num(2, 3), AllowedOperator = new List<ArithItem> { Build("*", Num(1, 10), Num(1, 10), 30, 82) } };
        var cts = new CancellationTokenSource(200);
        // The token cancels after 200 ms; if GetResult ignored it, WaitAsync would throw a
        // TimeoutException after 10 s, which does not satisfy the assertion.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Task.Run(() => item.GetResult(cts.Token)).WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void CompositeOperandOutOfItsRangeIsTriedAgain()
    {
        // Only 23 of the 81 factor pairs from 1–9 give a product below 10, so most inner draws
        // fall out of range, yet Generate still returns 5 questions.
        var item = Build("+", Build("*", Num(1, 10), Num(1, 10), 0, 10), Num(1, 10), 0, 99);
        item.ReqNumber = 5;
        Assert.Equal(5, item.Generate(new List<string>(), T, null).Count);
    }

    [Fact]
    public void GenerateGivesReqNumberDistinct()
    {
        // 55 digit pairs sum below 10, so 40 distinct questions are possible.
        var item = Digits("+", 40);
        var all = new List<string>();
        var res = item.Generate(all, T, null);
        Assert.Equal(40, res.Distinct().Count());
        // Generate also appends everything it returns to the list passed in.
        Assert.Equal(res, all);
        // Each question ends with " =" and carries no answer.
        Assert.All(res, s => Assert.EndsWith(" =", s));
    }

    static List<ArithItem> Items(int adds, int subs) => new List<ArithItem> { Digits("+", adds), Digits("-", subs) };

    [Fact]
    public void GeneratorGeneratesAllItemsWithProgress()
    {
        // A concurrent queue is used because, with two tasks, the progress callback can run on
        // more than one thread.
        var seen = new ConcurrentQueue<(int cur, int total)>();
        var res = Generator.Generate(Items(5, 7), new GlobalOptions { ConCurrentTask = 2 }, (c, t) => seen.Enqueue((c, t)), T);
        Assert.Equal(5, res.Count(s => s.Contains('+')));
        Assert.Equal(7, res.Count(s => s.Contains('-')));
        // Every report carries the total of 12 (5 + 7), and the current count reaches 12.
        Assert.All(seen, p => Assert.Equal(12, p.total));
        Assert.Equal(12, seen.Max(p => p.cur));
    }

    [Fact]
    public void GeneratorStopsOnCancel()
    {
        var opt = new GlobalOptions { ConCurrentTask = 2 };
        // cancelled before the start: OperationCanceledException from Parallel.ForEach
        Assert.Throws<OperationCanceledException>(() => Generator.Generate(Items(5, 5), opt, null, new CancellationToken(true)));
        // cancelled while generating: the items' exceptions come wrapped
        var cts = new CancellationTokenSource();
        // The first progress callback cancels the token, so the 80 questions cannot all be
        // finished.
        var ex = Assert.Throws<AggregateException>(() => Generator.Generate(Items(40, 40), opt, (c, t) => cts.Cancel(), cts.Token));
        Assert.All(ex.InnerExceptions, e => Assert.IsType<OperationCanceledException>(e));
    }

    [Fact]
    public void EarlierGeneratorCountAndTailZero()
    {
        // The earlier API takes one MinNum/MaxNum pair for both operands; with TailZero 1 every
        // printed operand is a multiple of ten from 10 to 90, which the regex checks.
        var add = new Old.AddArithItem { ReqNumber = 5, MinNum = 1, MaxNum = 10, TailZero = 1 };
        var res = Old.Generator.Generate(new List<Old.ArithItem> { add }, new Old.GlobalOptions { ConCurrentTask = 1 });
        Assert.Equal(5, res.Count);
        Assert.All(res, s => Assert.Matches(@"^[1-9]0 \+ [1-9]0 = ", s));
    }
}
