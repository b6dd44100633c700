/// <summary>
/// The order matches BuffHelper.buffNameList, which is indexed by the value. empty is the same as
/// Invaild: no buff.
/// </summary>
public enum CBuffType
{
    Invaild = 0,
    qianghua = 1,
    baoji = 2,
    lianji = 3,
    xixue = 4,
    du = 5,
    pofang = 6,
    shixue = 7,
    shuairuo = 8,
    paidu = 9,
    tiebi = 10,
    huifu = 11,
    xuli = 12,
    qiangqusan = 13,
    empty = Invaild,
}
