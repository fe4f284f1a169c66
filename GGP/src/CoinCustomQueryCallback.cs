/// <summary>
/// Gathers, during a Box2D fixture query, each fixture whose owning Coin accepts it as collidable
/// with the player. Coins and fixtures are kept in two parallel lists sharing an index.
/// ReportFixture always returns true so the query continues, and a coin appears once per matching
/// fixture.
/// </summary>
public class CoinCustomQueryCallback : b2QueryCallback
{
    private std.vector<Coin> _coins = new std.vector<Coin>();
    private std.vector<b2Fixture> _coinFixtures = new std.vector<b2Fixture>();

    public virtual void _cpp_destructor_()
    {
        _coins.clear();
        _coinFixtures.clear();
    }

    public virtual bool ReportFixture(b2Fixture fixture)
    {
        object userData = fixture.GetBody().GetUserData();

        if (userData is Coin)
        {
            Coin coin = (Coin)userData;
            if (coin.isFixtureCollidableWithPlayer(fixture))
            {
                _coins.push_back(coin);
                _coinFixtures.push_back(fixture);
            }
        }

        return true;
    }

    public int GetCount()
    {
        return _coins.size();
    }

    public Coin GetCoin(int index)
    {
        return _coins[index];
    }

    public b2Fixture GetFixture(int index)
    {
        return _coinFixtures[index];
    }
}
