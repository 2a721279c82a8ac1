// Stand-in for ElsaNoAdCtr, an ad control: it only keeps whether the title page is showing.
public static class ElsaNoAdCtr
{
    public static bool isTitlePage;
}
