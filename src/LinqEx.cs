using System;
using System.Collections.Generic;

/// <summary>
/// These share names and signatures with System.Linq, so a file importing System.Linq can get
/// ambiguous-call errors.
/// </summary>
public static class LinqEx
{
    /// <summary>
    /// 해당 연산자의 기준으로 입력된 항목 중 가장 큰 항목을 반환한다.
    /// </summary>
    /// <typeparam name="TSource">입력으로 사용될 시퀀스 내 요소의 형식</typeparam>
    /// <typeparam name="TCompare">입력으로 사용될 비교 연산 결과의 형식</typeparam>
    /// <param name="source">입력 시퀀스</param>
    /// <param name="selector">각 요소에서 비교 연산을 반환하는 변환 함수</param>
    /// <returns>가장 큰 항목</returns>
    public static TCompare Max<TSource, TCompare>(this IEnumerable<TSource> source, Func<TSource, TCompare> selector)
    where TCompare : System.IComparable<TCompare>
    {
        // Returns the selected value, not the element. An empty sequence returns default(TCompare)
        // instead of throwing.
        TSource savedItem = default(TSource);
        TCompare maxValue = default(TCompare);
        bool isFirst = true;

        foreach (TSource current in source)
        {
            TCompare tmpValue = selector(current);
            if (isFirst || tmpValue.CompareTo(maxValue) > 0)
            {
                maxValue = tmpValue;
                savedItem = current;
                isFirst = false;
            }
        }

        return maxValue;
    }

    /// <summary>
    /// 해당 연산자의 기준으로 입력된 항목 중 가장 작은 항목을 반환한다.
    /// </summary>
    /// <typeparam name="TSource">입력으로 사용될 시퀀스 내 요소의 형식</typeparam>
    /// <typeparam name="TCompare">입력으로 사용될 비교 연산 결과의 형식</typeparam>
    /// <param name="source">입력 시퀀스</param>
    /// <param name="selector">각 요소에서 비교 연산을 반환하는 변환 함수</param>
    /// <returns>가장 작은 항목</returns>
    public static TCompare Min<TSource, TCompare>(this IEnumerable<TSource> source, Func<TSource, TCompare> selector)
        where TCompare : System.IComparable<TCompare>
    {
        // Returns the selected value, not the element. An empty sequence returns default(TCompare)
        // instead of throwing.
        TSource savedItem = default(TSource);
        TCompare minValue = default(TCompare);
        bool isFirst = true;

        foreach(TSource current in source)
        {
            TCompare tmpValue = selector(current);
            if(isFirst || tmpValue.CompareTo(minValue) < 0)
            {
                minValue = tmpValue;
                savedItem = current;
                isFirst = false;
            }
        }

        return minValue;
    }

    public static float Average<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
    {
        float sum = 0;
        int count = 0;

        foreach (TSource current in source)
        {
            sum += selector(current);
            count += 1;
        }

        // On an empty sequence count stays 0, and 0f / 0 gives NaN rather than an exception.
        return sum / count;
    }

    public static double Average<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
    {
        double sum = 0;
        int count = 0;

        foreach (TSource current in source)
        {
            sum += selector(current);
            count += 1;
        }

        // On an empty sequence count stays 0, and 0.0 / 0 gives NaN rather than an exception.
        return sum / count;
    }

    public static Int32 Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, Int32> selector)
    {
        Int32 sum = 0;

        foreach (TSource current in source)
        {
            // Int32 addition is unchecked unless the build enables checked arithmetic, so an
            // overflowing total silently wraps to a negative number.
            sum += selector(current);
        }

        return sum;
    }

    public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
    {
        float sum = 0;

        foreach (TSource current in source)
        {
            sum += selector(current);
        }

        return sum;
    }

    public static double Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
    {
        double sum = 0;

        foreach (TSource current in source)
        {
            sum += selector(current);
        }

        return sum;
    }

    /// <summary>
    /// 배열 내 특정 조건이 된 항목이 포함되었는지 확인합니다.
    /// </summary>
    /// <typeparam name="TSource">값 타입</typeparam>
    /// <param name="coll">비교할 배열</param>
    /// <param name="predicate">비교 연산</param>
    /// <returns>(1)배열 안에 하나도 없을 경우, false
    /// (2)모든 조건이 false일 경우 false
    /// (3)조건 중 하나라도 참이 있으면 true</returns>
    public static bool Any<TSource>(this IEnumerable<TSource> coll, Func<TSource, bool> predicate)
    {
        foreach(var elem in coll)
        {
            if (predicate(elem)) return true;
        }

        return false;
    }

    /// <summary>
    /// 배열로부터 조건에 맞는 요소를 찾아 해당 요소를 반환합니다.
    /// </summary>
    /// <typeparam name="TSource">값 타입</typeparam>
    /// <param name="coll">검색할 배열</param>
    /// <param name="predicate">조건 연산</param>
    /// <returns>조건에 맞는 요소의 참조값 반환, 조건과 일치하는 요소가 없다면 null 반환</returns>
    public static TSource GetAny<TSource>(this IEnumerable<TSource> coll, Func<TSource, bool> predicate)
    {
        // Returns the first match. When nothing matches it returns default, which for value types
        // cannot be told apart from a real element equal to default.
        foreach(var elem in coll)
        {
            if (predicate(elem)) return elem;
        }

        return default(TSource);
    }

    /// <summary>
    /// 함수 체인에서 첫번째 인자를 반환합니다. FirstOrDefault 함수와 사용법은 같은데 Select 전처리문에서
    /// 반환 값이 Constructor인 것하고 연계하는 기능만 달라서 확장 함수로 만듦.
    /// </summary>
    /// <typeparam name="TSource">값 타입</typeparam>
    /// <param name="source">배열</param>
    /// <returns>첫번째 배열 요소</returns>
    public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source)
    {
        // A plain Exception is thrown here, so a catch for ArgumentNullException will not see it.
        if (source == null) throw new Exception("source is null");

        foreach(var element in source)
        {
            // Returns inside the first iteration, so only one element is pulled even from a lazy
            // or endless sequence.
            return element;
        }

        return default(TSource);
    }

    /// <summary>
    /// 조건을 정하여 해당하는 요소를 반환합니다.
    /// </summary>
    /// <typeparam name="TSource">배열 요소의 값 타입</typeparam>
    /// <param name="source">배열</param>
    /// <param name="predicate">조건식</param>
    /// <returns>조건에 해당하는 요소</returns>
    public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
        if (source == null) throw new Exception("source is null");
        if (predicate == null) throw new Exception("predicate is null");

        foreach(var element in source)
        {
            if (predicate(element)) return element;
        }

        return default(TSource);
    }

    /// <summary>
    /// 함수 체인에서 마지막 인자를 반환합니다. FirstOrDefault 함수와 사용법은 같은데 Select 전처리문에서
    /// 반환 값이 Constructor인 것하고 연계하는 기능만 달라서 확장 함수로 만듦.
    /// </summary>
    /// <typeparam name="TSource">값 타입</typeparam>
    /// <param name="source">배열</param>
    /// <returns>마지막 배열 요소</returns>
    public static TSource LastOrDefault<TSource>(this IEnumerable<TSource> source)
    {
        if (source == null) throw new Exception("source is null");

        TSource last = default(TSource);

        // Walks the whole sequence even for lists, so this is O(n).
        foreach(var element in source)
        {
            last = element;
        }

        return last;
    }

    /// <summary>
    /// 조건을 정하여 해당하는 마지막 요소를 반환합니다.
    /// </summary>
    /// <typeparam name="TSource">배열 요소의 값 타입</typeparam>
    /// <param name="source">배열</param>
    /// <param name="predicate">조건식</param>
    /// <returns>조건에 해당하는 요소</returns>
    public static TSource LastOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
        if (source == null) throw new Exception("source is null");
        if (predicate == null) throw new Exception("predicate is null");
        TSource last = default(TSource);

        foreach(var element in source)
        {
            // Keeps overwriting, so the last matching element wins. The predicate runs on every
            // element.
            if (predicate(element)) last = element;
        }

        return last;
    }
}
